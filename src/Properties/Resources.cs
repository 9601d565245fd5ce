using System.Drawing;

namespace MelneZo.Properties
{
    /// <summary>The tray icons, embedded from this folder's .ico files.</summary>
    static class Resources
    {
        static Icon Load(string name) =>
            new Icon(typeof(Resources).Assembly.GetManifestResourceStream($"MelneZo.Properties.{name}.ico"));

        public static Icon green => Load("green");
        public static Icon yellow => Load("yellow");
        public static Icon red => Load("red");
        public static Icon blue => Load("blue");
    }
}
