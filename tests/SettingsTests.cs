using System;
using System.IO;
using Xunit;

namespace MelneZo.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsSurviveSaveAndLoadAndPickTheChannel()
        {
            var path = Path.GetTempFileName();
            File.Delete(path);
            Assert.False(RunnerSettings.Load(path).BetaChannelUpdates);
            Assert.EndsWith("stable", RunnerSettings.UpdateDir);

            new RunnerSettings { BetaChannelUpdates = true, DebugInActivity = true, Watchdog = true }.Save(path);
            Assert.EndsWith("beta", RunnerSettings.UpdateDir);
            RunnerSettings.Load(Path.GetTempFileName() + "-missing");
            Assert.EndsWith("stable", RunnerSettings.UpdateDir);

            var loaded = RunnerSettings.Load(path);
            Assert.True(loaded.BetaChannelUpdates && loaded.DebugInActivity && loaded.Watchdog);
            Assert.EndsWith("beta", RunnerSettings.UpdateDir);
        }

        [Fact]
        public void UpdaterInstallsANewerReleaseFromTheFeedOnce()
        {
            var local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", local);
            Assert.StartsWith(local, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            RunnerSettings.Load(Path.GetTempFileName() + "-missing");
            var feed = RunnerSettings.UpdateDir;
            Directory.CreateDirectory(feed);
            File.WriteAllText(Path.Combine(feed, "MelneZo-0.6.0-full.nupkg"), "pkg");
            File.WriteAllText(Path.Combine(feed, "RELEASES"), "0123456789ABCDEF MelneZo-0.6.0-full.nupkg 3\n");
            try
            {
                Assert.False(Updater.Integration());
                using (var updater = new Updater())
                {
                    Assert.True(updater.NewVersion().Result);
                    Assert.True(updater.Update().Result);
                    Assert.False(updater.NewVersion().Result);
                    Assert.False(updater.Update().Result);
                }
                Assert.True(Updater.Integration());
                Assert.True(File.Exists(Path.Combine(local, "MelneZo", "packages", "MelneZo-0.6.0-full.nupkg")));
            }
            finally
            {
                Directory.Delete(feed, true);
            }
        }
    }
}
