using System.Drawing;
using System.Windows.Forms;

namespace MelneZo
{
    static class ScreenCapture
    {
        /// <summary>An image of the whole primary screen.</summary>
        public static Image CaptureScreen()
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            var image = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(image))
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            return image;
        }
    }
}
