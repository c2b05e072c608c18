/*
 * Checks Webapp_E.exe, started with the number 87654321, on its extract folder
 * TestExtract___Temp87654321: each .GDT file there must move into LAN/GDT, replacing a file of the
 * same name, and the GDT script must run once for each.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Webapp.Tests
{
    public class ExternalLaboratoryTests
    {
        [Fact]
        public void MovesEachGdtFileToTheShareAndRunsTheScriptForIt()
        {
            using (var programs = new Programs())
            {
                programs.AddGdtScript();
                File.WriteAllText(programs.Path("LAN", "GDT", "A.GDT"), "8000 an earlier a");
                Directory.CreateDirectory(programs.Path("TestExtract___Temp87654321"));
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "A.GDT"), "8000 a");
                File.WriteAllText(programs.Path("TestExtract___Temp87654321", "B.GDT"), "8000 b");

                Assert.True(Programs.WaitForExit(programs.StartHelper("Webapp_E.exe", "87654321"), 30));

                Assert.Equal("8000 a", File.ReadAllText(programs.Path("LAN", "GDT", "A.GDT")));
                Assert.Equal("8000 b", File.ReadAllText(programs.Path("LAN", "GDT", "B.GDT")));
                Assert.Equal(new string[0], Directory.GetFiles(programs.Path("TestExtract___Temp87654321")));
                string ran = programs.Path("LAN", "GDT", "ran.txt");
                // The script runs are awaited on their own, and their lines are sorted before
                // comparing, since they may finish after Webapp_E.exe exits and in either order.
                Assert.True(Programs.WaitFor(() => File.Exists(ran) && File.ReadAllLines(ran).Length == 2));
                Assert.Equal(new[] { "./LAN\\GDT\\A.GDT", "./LAN\\GDT\\B.GDT" }, File.ReadAllLines(ran).OrderBy(line => line));
            }
        }
    }
}
