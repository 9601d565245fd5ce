using MelneZo.API;
using System;
using Xunit;

namespace MelneZo.Tests
{
    public class MemoryLogTests
    {
        [Fact]
        public void RangeIsClampedToTheLinesThatExist()
        {
            var log = new MemoryLog();
            Assert.Empty(log.GetRangeDecorated(0, 20, true));

            int changes = 0;
            log.LogChanged += (s, e) => changes++;
            log.AddLine("one");
            log.AddLine("two");
            log.AddLine("three");
            Assert.Equal(3, changes);

            var tail = log.GetRangeDecorated(1, 20, true);
            Assert.Equal(2, tail.Count);
            Assert.EndsWith("] two", tail[0]);
            Assert.Empty(log.GetRangeDecorated(5, 20, true));
            Assert.Equal(3, log.GetRangeDecorated(-2, 20, true).Count);
            Assert.Throws<ArgumentException>(() => log.GetRangeDecorated(1, 20, false));

            Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine + "three", log.GetAllLinesPure());
            Assert.StartsWith("[", log.GetAllLinesDecorated());
        }
    }
}
