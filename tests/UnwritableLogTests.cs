/*
 * Makes log.txt unwritable before starting each program, either by marking an empty file immutable
 * with chattr or by pointing a symlink into a missing folder. It then checks that the program
 * still runs. The inputs a helper might need are prepared first: F.Webapp and job.Webapp in
 * TestExtract___Temp87654321 and a G package in Downloads. Programs that end are waited for; L.exe
 * and Webapp.exe must instead print the given text.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Webapp.Tests
{
    public class UnwritableLogTests
    {
        /// <summary>
        /// A log.txt that cannot be written (immutable, or a link into a missing folder) costs each
        /// program its log, not its run: the helpers end, L.exe and Webapp.exe go on to count down
        /// and to watch.
        /// </summary>
        [Theory]
        [InlineData("Webapp_E.exe", false, null)]
        [InlineData("Webapp_G.exe", false, null)]
        [InlineData("Webapp_G.exe", true, null)]
        [InlineData("Webapp_F.exe", false, null)]
        [InlineData("Webapp_W.exe", false, null)]
        [InlineData("Webapp_B.exe", false, null)]
        [InlineData("Webapp_U.exe", false, null)]
        [InlineData("Webapp_O.exe", false, null)]
        [InlineData("L.exe", false, "Seconds remaining before exit: 179")]
        [InlineData("Webapp.exe", false, "Version: 010.03")]
        public void AnUnwritableLogDoesNotHangTheProgram(string program, bool missing, string shown)
        {
            using (var programs = new Programs())
            {
                Directory.CreateDirectory(programs.Path("TestExtract___Temp87654321"));
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "F.Webapp"), "FolderName\t12345_NewName\r\n");
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "job.Webapp"), "Template\tNONE\r\n");
                Programs.Zip(programs.Path("Downloads", "G_010_03_123456789_87654321_5.Webapp"), "note.txt", "kept");
                if (missing)
                {
                    // The link target is relative and its folder is never created, so opening
                    // log.txt for writing fails.
                    Programs.Shell("ln", "-s missing/log.txt " + programs.Path("log.txt"));
                }
                else
                {
                    File.WriteAllText(programs.Path("log.txt"), "");
                    // The finally block clears the immutable flag so Dispose can delete the copy.
                    Programs.Shell("chattr", "+i " + programs.Path("log.txt"));
                }
                try
                {
                    // Webapp_U.exe gets the package path and name; O, L and Webapp start without
                    // arguments; the rest run as helpers on folder 87654321.
                    Process process = program == "Webapp_U.exe" ? programs.Start(program, programs.Path("Downloads", "G_010_03_123456789_87654321_5.Webapp"), "G_010_03_123456789_87654321_5.Webapp", programs.Settings, "True")
                        : program == "Webapp_O.exe" || program == "L.exe" || program == "Webapp.exe" ? programs.Start(program)
                        : programs.StartHelper(program, "87654321");

                    if (shown == null)
                    {
                        Assert.True(Programs.WaitForExit(process, 60), program + " did not end");
                    }
                    else
                    {
                        // Return is pressed on each poll so a message box about the log cannot
                        // block the expected output.
                        Assert.True(Programs.WaitFor(() => { Programs.PressOk(); return programs.OutputContains(shown); }, 60), program + " did not go on");
                    }
                }
                finally
                {
                    Programs.Shell("chattr", "-i " + programs.Path("log.txt"));
                }
            }
        }
    }
}
