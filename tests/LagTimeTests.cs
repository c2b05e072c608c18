using System.Diagnostics;
using Xunit;

namespace Webapp.Tests
{
    public class LagTimeTests
    {
        /// <summary>Only the start of the 181 seconds: the countdown and the start line.</summary>
        [Fact]
        public void LogsItsStartAndCountsDown()
        {
            using (var programs = new Programs())
            {
                Process l = programs.Start("L.exe");

                Assert.True(Programs.WaitFor(() => programs.OutputContains("Seconds remaining before exit: 179")));
                Assert.False(l.HasExited);
                Assert.Contains("L.exe has started", programs.Log);
            }
        }
    }
}
