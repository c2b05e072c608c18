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

                Assert.True(Programs.WaitForExit(programs.StartHelper("Webapp_F.exe", "87654321"), 30));

                Assert.Equal(new[] { programs.Path("LAN", "12345_NewName") }, Directory.GetDirectories(programs.Path("LAN")));
            }
        }
    }
}
