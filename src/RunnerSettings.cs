using Newtonsoft.Json;
using System.IO;

namespace MelneZo
{
    public class RunnerSettings
    {
        static RunnerSettings _current = new RunnerSettings();

        public bool BetaChannelUpdates { get; set; }
        public bool DebugInActivity { get; set; }
        public bool Watchdog { get; set; }

        /// <summary>The program's folder, which holds Assets.</summary>
        public static string DataFolder => Path.GetDirectoryName(typeof(RunnerSettings).Assembly.Location);

        /// <summary>The update feed folder of the channel in the settings last loaded or saved.</summary>
        public static string UpdateDir => Path.Combine(DataFolder, "Updates", _current.BetaChannelUpdates ? "beta" : "stable");

        /// <summary>The settings in the file, or the defaults when it is missing.</summary>
        public static RunnerSettings Load(string path)
        {
            _current = File.Exists(path) ? JsonConvert.DeserializeObject<RunnerSettings>(File.ReadAllText(path)) : new RunnerSettings();
            return _current;
        }

        public void Save(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
            _current = this;
        }
    }
}
