/*
 * Runs Webapp_U.exe on an E package and checks that it extracts to the folder named by the
 * package's fifth field and empties Downloads. It must also log the start of Webapp_E.exe, and the
 * GDT file must then reach LAN/GDT.
 */
using System.IO;
using Xunit;

namespace Webapp.Tests
{
    public class UnzipWebappFileTests
    {
        [Fact]
        public void UnpacksThePackageAndStartsTheHelperOfItsType()
        {
            using (var programs = new Programs())
            {
                string package = "E_010_03_123456789_87654321_5.Webapp";
                Programs.Zip(programs.Path("Downloads", package), "LAB1.GDT", "8000 lab result", "note.txt", "kept");

                programs.Run("Webapp_U.exe", programs.Path("Downloads", package), package, programs.Settings, "True");

                Assert.Equal("kept", File.ReadAllText(programs.Path("TestExtract___Temp87654321", "note.txt")));
                Assert.Empty(Directory.GetFiles(programs.Path("Downloads")));
                Assert.Contains("INFO: extractSucceeded=True", programs.Log);
                Assert.Contains("STARTING: Webapp_E.exe", programs.Log);
                // The started helper moves LAB1.GDT and may still be running, hence the wait.
                Assert.True(Programs.WaitFor(() => File.Exists(programs.Path("LAN", "GDT", "LAB1.GDT"))));
            }
        }
    }
}
