/*
 * Checks that Webapp_O.exe stays open until Return is pressed, and that its pop-up log line
 * appears only when config.txt exists.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Webapp.Tests
{
    public class OTests
    {
        /// <summary>Webapp_O.exe shows its message and waits for OK, with or without config.txt.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShowsItsMessageUntilOkIsPressed(bool withConfig)
        {
            using (var programs = new Programs())
            {
                if (!withConfig)
                {
                    File.Delete(programs.Path("config.txt"));
                }

                Process o = programs.Start("Webapp_O.exe");

                // Still running after 3 s shows it waits; the next WaitForExit presses Return
                // until it ends.
                Assert.False(o.WaitForExit(3000));
                Assert.True(Programs.WaitForExit(o, 30));
                Assert.Equal(withConfig, programs.Log.Contains("SHowing pop up message for default app"));
            }
        }
    }
}
