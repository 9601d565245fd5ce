using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneZo.API
{
    /// <summary>An in-memory log of lines with their time; safe to write from any thread.</summary>
    public class MemoryLog
    {
        readonly List<(DateTime Time, string Text)> _lines = new List<(DateTime, string)>();

        /// <summary>Raised on the writer's thread after each new line.</summary>
        public event EventHandler LogChanged;

        public int LineCount { get { lock (_lines) return _lines.Count; } }

        public void AddLine(string text)
        {
            lock (_lines) _lines.Add((DateTime.Now, text));
            LogChanged?.Invoke(this, EventArgs.Empty);
        }

        static string Decorate((DateTime Time, string Text) line) => $"[{line.Time:HH:mm:ss}] {line.Text}";

        public string GetAllLinesPure()
        {
            lock (_lines) return string.Join(Environment.NewLine, _lines.Select(l => l.Text));
        }

        public string GetAllLinesDecorated()
        {
            lock (_lines) return string.Join(Environment.NewLine, _lines.Select(Decorate));
        }

        /// <summary>
        /// The decorated lines from start on, count at most. With clamp the range is cut to the lines
        /// that exist; without it a range outside them throws.
        /// </summary>
        public List<string> GetRangeDecorated(int start, int count, bool clamp)
        {
            lock (_lines)
            {
                if (clamp)
                {
                    start = Math.Max(0, Math.Min(start, _lines.Count));
                    count = Math.Max(0, Math.Min(count, _lines.Count - start));
                }
                return _lines.GetRange(start, count).Select(Decorate).ToList();
            }
        }
    }
}
