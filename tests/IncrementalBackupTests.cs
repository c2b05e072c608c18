/*
 * Runs Webapp_G.exe on the extract folder TestExtract___Temp1 and compares every file under LAN
 * with an expected list. One test copies a backup into the share, where a patient folder kept
 * under a former name takes the new one. The other feeds a deletedRecords.Webapp and checks which
 * files each record removes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Webapp.Tests
{
    public class IncrementalBackupTests
    {
        private static void Write(Programs programs, params string[] files)
        {
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(programs.Path(file)));
                // Each file holds its own relative path, so a copy can be traced back to its
                // source.
                File.WriteAllText(programs.Path(file), file);
            }
        }

        private static string[] Share(Programs programs)
        {
            // Paths are made relative to the test folder and sorted ordinally, so the list can be
            // compared with the expected arrays, which use / as separator.
            return Directory.GetFiles(programs.Path("LAN"), "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(programs.Folder.Length + 1)).OrderBy(file => file, System.StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void CopiesTheBackupIntoTheShareUnderThePatientsNewName()
        {
            using (var programs = new Programs())
            {
                Write(programs,
                    "TestExtract___Temp1/22222_Meier_Anna_1975/_/T_22222_20240105",
                    "TestExtract___Temp1/Calendar/2024-01-05.html",
                    "TestExtract___Temp1/Accounting/2024.csv",
                    "TestExtract___Temp1/extras/logo.png",
                    "TestExtract___Temp1/33333_Keller_Max_1980/notes.txt",
                    "TestExtract___Temp1/33333_Keller_Max_1980/photos/x.jpg",
                    "LAN/22222_Meyer_Anna_1975/_/old.txt");

                programs.Run("Webapp_G.exe", "TestExtract___Temp", "1", programs.Settings, "True");

                Assert.Equal(new[]
                {
                    "LAN/22222_Meier_Anna_1975/_/T_22222_20240105",
                    "LAN/22222_Meier_Anna_1975/_/logo.png",
                    "LAN/22222_Meier_Anna_1975/_/old.txt",
                    "LAN/33333_Keller_Max_1980/notes.txt",
                    "LAN/33333_Keller_Max_1980/photos/x.jpg",
                    "LAN/Accounting/2024.csv",
                    "LAN/Calendar/2024-01-05.html"
                }, Share(programs));
                // The content proves that logo.png in patient 22222's _ folder is the copy of
                // extras/logo.png.
                Assert.Equal("TestExtract___Temp1/extras/logo.png", File.ReadAllText(programs.Path("LAN/22222_Meier_Anna_1975/_/logo.png")));
            }
        }

        /// <summary>
        /// P_33333 removes patient 33333's x. T_22222_20240105 removes that T file and the C file
        /// of the same date, not the one of 20240106. C_22222_7_2 removes the C file ending in _2.
        /// A_2024-01-05.html removes that calendar page. Patient 44444 is never touched.
        /// </summary>
        [Theory]
        [InlineData("P_33333", "LAN/33333_Keller_Max_1980/_/x")]
        [InlineData("T_22222_20240105", "LAN/22222_Meier_Anna_1975/_/C_22222_7_20240105_1", "LAN/22222_Meier_Anna_1975/_/T_22222_20240105")]
        [InlineData("C_22222_7_2", "LAN/22222_Meier_Anna_1975/_/C_22222_7_20240106_2")]
        [InlineData("A_2024-01-05.html", "LAN/Calendar/2024-01-05.html")]
        public void ADeletedRecordRemovesWhatItNamesAndNothingElse(string record, params string[] removed)
        {
            using (var programs = new Programs())
            {
                string[] share =
                {
                    "LAN/22222_Meier_Anna_1975/_/C_22222_7_20240105_1",
                    "LAN/22222_Meier_Anna_1975/_/C_22222_7_20240106_2",
                    "LAN/22222_Meier_Anna_1975/_/T_22222_20240105",
                    "LAN/33333_Keller_Max_1980/_/x",
                    "LAN/44444_Huber_Eva_1990/_/y",
                    "LAN/Calendar/2024-01-05.html",
                    "LAN/Calendar/2024-01-06.html"
                };
                Write(programs, share);
                Directory.CreateDirectory(programs.Path("TestExtract___Temp1"));
                File.WriteAllText(programs.Path("TestExtract___Temp1", "deletedRecords.Webapp"), record + "\r\n");

                programs.Run("Webapp_G.exe", "TestExtract___Temp", "1", programs.Settings, "True");

                // share is already in ordinal order and Except keeps that order, so the rest can
                // be compared with Share directly.
                Assert.Equal(share.Except(removed).ToArray(), Share(programs));
            }
        }
    }
}
