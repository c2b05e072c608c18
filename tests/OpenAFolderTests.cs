/*
 * Runs Webapp_F.exe on an F.Webapp file whose FolderName line names a patient folder, then checks
 * the share. One folder, 12345_NewName, must remain whether or not 12345_OldName existed, and the
 * job file must be removed.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Webapp.Tests
{
    public class OpenAFolderTests
    {
        [Theory]
        [InlineData("12345_OldName")]
        [InlineData(null)]
        public void RenamesOrCreatesThePatientFolderOnTheShare(string oldFolder)
        {
            using (var programs = new Programs())
            {
                if (oldFolder != null)
                {
                    Directory.CreateDirectory(programs.Path("LAN", oldFolder));
                }
                Directory.CreateDirectory(programs.Path("TestExtract___Temp87654321"));
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "F.Webapp"), "FolderName\t12345_NewName\r\n");

                // 87654321 selects TestExtract___Temp87654321 through StartHelper.
                Assert.True(Programs.WaitForExit(programs.StartHelper("Webapp_F.exe", "87654321"), 30));

                Assert.Equal(new[] { programs.Path("LAN", "12345_NewName") }, Directory.GetDirectories(programs.Path("LAN")));
                Assert.False(File.Exists(programs.Path("TestExtract___Temp87654321", "F.Webapp")));
            }
        }

        [Fact]
        public void WarnsOfASecondFolderThatTheRenameLeaves()
        {
            using (var programs = new Programs())
            {
                // Two folders share the 12345 prefix, and the helper is expected to show a window
                // titled exactly Prompt before it ends.
                Directory.CreateDirectory(programs.Path("LAN", "12345_OldName"));
                Directory.CreateDirectory(programs.Path("LAN", "12345_Other"));
                Directory.CreateDirectory(programs.Path("TestExtract___Temp87654321"));
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "F.Webapp"), "FolderName\t12345_NewName\r\n");

                Process f = programs.StartHelper("Webapp_F.exe", "87654321");

                // The log is the failure message, so a missing prompt shows what the helper wrote.
                Assert.True(Programs.WaitFor(() => Programs.Shell("xdotool", "search --name ^Prompt$") == 0), programs.Log);
                Assert.True(Programs.WaitForExit(f, 30));
            }
        }
    }
}
