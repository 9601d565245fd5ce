// Stand-in for the Squirrel update framework (squirrel.windows), which the package registry here
// does not serve. It holds only what MelneZo's Updater calls, and works on folders: the feed is the
// RELEASES file in urlOrPath, the install is the packages folder under rootDirectory.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Squirrel
{
    public class UpdateManager : IDisposable
    {
        readonly string _feed, _packages;

        public UpdateManager(string urlOrPath, string applicationName, string rootDirectory)
        {
            _feed = urlOrPath;
            _packages = Path.Combine(rootDirectory ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationName), "packages");
        }

        /// <summary>Whether this copy is installed: its local RELEASES file exists.</summary>
        public bool CustomSquirrelIntegration() => File.Exists(Path.Combine(_packages, "RELEASES"));

        public Task<UpdateInfo> CheckForUpdateNoUpdaterIntention(bool ignoreDeltaUpdates, Action<int> progress) =>
            Task.FromResult(new UpdateInfo { FutureReleaseEntry = Newest(_feed), CurrentlyInstalledVersion = Newest(_packages) });

        /// <summary>Copies the feed's newest package when it is newer than the installed one and records it.</summary>
        public Task<ReleaseEntry> UpdateApp(Action<int> progress)
        {
            ReleaseEntry future = Newest(_feed), current = Newest(_packages);
            if (future == null || current != null && !(future.Version > current.Version))
                return Task.FromResult<ReleaseEntry>(null);
            Directory.CreateDirectory(_packages);
            File.Copy(Path.Combine(_feed, future.Filename), Path.Combine(_packages, future.Filename), true);
            File.AppendAllText(Path.Combine(_packages, "RELEASES"), future.EntryAsString + Environment.NewLine);
            progress?.Invoke(100);
            return Task.FromResult(future);
        }

        static ReleaseEntry Newest(string folder)
        {
            var releases = Path.Combine(folder, "RELEASES");
            if (!File.Exists(releases)) return null;
            return File.ReadAllLines(releases).Where(l => l.Trim().Length > 0)
                .Select(l => new ReleaseEntry(l.Trim())).OrderBy(e => e.Version.Version).LastOrDefault();
        }

        public void Dispose() { }
    }

    public class UpdateInfo
    {
        public ReleaseEntry FutureReleaseEntry { get; set; }
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }
    }

    /// <summary>One line of a RELEASES file: SHA1, file name (Name-1.2.3-full.nupkg), size.</summary>
    public class ReleaseEntry
    {
        public ReleaseEntry(string line)
        {
            EntryAsString = line;
            Filename = line.Split(' ')[1];
            var name = Path.GetFileNameWithoutExtension(Filename);
            Version = new SemanticVersion(name.Split('-')[1]);
        }

        public string EntryAsString { get; }
        public string Filename { get; }
        public SemanticVersion Version { get; }
    }

    public class SemanticVersion
    {
        public SemanticVersion(string version) => Version = new Version(version);

        public Version Version { get; }

        // A null operand throws, as comparisons with a missing release are meant to.
        public static bool operator >(SemanticVersion a, SemanticVersion b) => a.Version > b.Version;
        public static bool operator <(SemanticVersion a, SemanticVersion b) => a.Version < b.Version;

        public override string ToString() => Version.ToString();
    }
}
