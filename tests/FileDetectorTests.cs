/*
 * Runs Webapp.exe against a test folder and checks how it watches Downloads for .Webapp packages.
 * E packages have their .GDT file carried into LAN/GDT and the GDT script run, a higher
 * sub-version is announced once, and an L package leaves the watch running. The remaining tests
 * check start-up: a missing helper or a rejected config.txt line ends the program before its
 * version line, a missing label printer or tray only warns, and the template printer files get the
 * default printer.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Webapp.Tests
{
    public class FileDetectorTests
    {
        /// <summary>An E package of at least 1000 bytes holding a .GDT file, dropped whole into Downloads.</summary>
        private static void DropLabPackage(Programs programs, string name, string gdt)
        {
            // The package is written under a temporary name and then moved, so it only ever
            // appears in Downloads whole and under its package name. The 100 random GUIDs, 3,600
            // characters, keep it large even when compressed.
            string partial = programs.Path("Downloads", "download.tmp");
            Programs.Zip(partial, gdt, string.Concat(Enumerable.Range(0, 100).Select(i => Guid.NewGuid().ToString())));
            File.Move(partial, programs.Path("Downloads", name));
        }

        private static Process StartWatching(Programs programs)
        {
            Process detector = programs.Start("Webapp.exe");
            // The version line only appears once start-up checks pass, as the failing-config tests
            // show by asserting its absence, so reaching it means start-up has succeeded.
            Assert.True(Programs.WaitFor(() => { Programs.PressOk(); return programs.OutputContains("Version: 010.03"); }), programs.Log);
            return detector;
        }

        [Fact]
        public void HandsADownloadedPackageToTheHelpersAndEndsOnCtrlC()
        {
            using (var programs = new Programs())
            {
                programs.AddGdtScript();
                // A package already lying in Downloads at start: the test expects it to leave
                // Downloads without its OLD.GDT ever reaching LAN/GDT.
                DropLabPackage(programs, "E_010_03_111111111_11111111_0.Webapp", "OLD.GDT");

                Process detector = StartWatching(programs);
                try
                {
                    // Waiting until Downloads is empty makes sure the old package is gone before
                    // the new one arrives, so the two cannot be mixed up.
                    Assert.True(Programs.WaitFor(() => Directory.GetFiles(programs.Path("Downloads")).Length == 0));
                    DropLabPackage(programs, "E_010_03_123456789_87654321_5.Webapp", "LAB1.GDT");

                    Assert.True(Programs.WaitFor(() => File.Exists(programs.Path("LAN", "GDT", "ran.txt"))), programs.Log);
                    Assert.EndsWith("GDT\\LAB1.GDT", File.ReadAllText(programs.Path("LAN", "GDT", "ran.txt")).Trim());
                    Assert.True(File.Exists(programs.Path("LAN", "GDT", "LAB1.GDT")));
                    Assert.False(File.Exists(programs.Path("LAN", "GDT", "OLD.GDT")));
                    Assert.Contains("EXE is up-to-date", programs.Log);

                    // SIGINT stands in for Ctrl+C. The program must exit within ten seconds and
                    // log its ending line.
                    Programs.Shell("kill", "-INT " + detector.Id);
                    Assert.True(detector.WaitForExit(10000));
                    Assert.Contains("ENDING: Webapp.exe", programs.Log);
                }
                finally
                {
                    Programs.End(detector);
                }
            }
        }

        [Fact]
        public void AHigherSubVersionIsAnnouncedOnceAndHandedOn()
        {
            using (var programs = new Programs())
            {
                programs.AddGdtScript();
                Process detector = StartWatching(programs);
                try
                {
                    DropLabPackage(programs, "E_010_05_123456789_11111111_5.Webapp", "A.GDT");
                    DropLabPackage(programs, "E_010_05_123456789_22222222_5.Webapp", "B.GDT");

                    Assert.True(Programs.WaitFor(() =>
                    {
                        Programs.PressOk();
                        return File.Exists(programs.Path("LAN", "GDT", "A.GDT")) && File.Exists(programs.Path("LAN", "GDT", "B.GDT"));
                    }), programs.Log);
                    // The regex escapes the parentheses and keeps the two spaces after INFO:, so
                    // it matches the logged text literally. Assert.Single demands exactly one
                    // match for the two packages.
                    Assert.Single(Regex.Matches(programs.Log, "INFO:  The exe programs \\(V010.03\\)").Cast<Match>());
                }
                finally
                {
                    Programs.End(detector);
                }
            }
        }

        /// <summary>
        /// A package is handed on once its download is done, also when a pass before skipped it
        /// for its .part file, and also without the sixth name field; an L package does not end the watch.
        /// </summary>
        [Fact]
        public void APackageSkippedInOnePassOrNamedWithoutItsSixthFieldIsHandedOnLater()
        {
            using (var programs = new Programs())
            {
                programs.AddGdtScript();
                // Unlike OLD.GDT in the first test, this package is present at start with only
                // five name fields, and it is still expected to reach LAN/GDT.
                DropLabPackage(programs, "E_010_03_123456789_11111111.Webapp", "SHORT.GDT");
                Process detector = StartWatching(programs);
                try
                {
                    Assert.True(Programs.WaitFor(() => File.Exists(programs.Path("LAN", "GDT", "SHORT.GDT"))), programs.Log);
                    // The empty .part file is created before the package, as an unfinished
                    // download looks. It is deleted 1.5 seconds later to mark the download done.
                    File.WriteAllText(programs.Path("Downloads", "E_010_03_123456789_87654321_5.Webapp.part"), "");
                    DropLabPackage(programs, "E_010_03_123456789_87654321_5.Webapp", "LAB1.GDT");
                    System.Threading.Thread.Sleep(1500);
                    File.Delete(programs.Path("Downloads", "E_010_03_123456789_87654321_5.Webapp.part"));

                    Assert.True(Programs.WaitFor(() => File.Exists(programs.Path("LAN", "GDT", "LAB1.GDT"))), programs.Log);

                    // The L package is zipped straight into Downloads with one empty lag.txt. A
                    // log entry naming L_22222222, its letter and fifth field, is the sign that it
                    // was seen.
                    Programs.Zip(programs.Path("Downloads", "L_010_03_123456789_22222222_5.Webapp"), "lag.txt", "");
                    Assert.True(Programs.WaitFor(() => programs.Log.Contains("L_22222222")), programs.Log);
                    Assert.False(detector.HasExited);
                }
                finally
                {
                    Programs.End(detector);
                }
            }
        }

        [Fact]
        public void AMissingHelperIsReportedAndEndsTheProgram()
        {
            using (var programs = new Programs())
            {
                // Without the helper Webapp_G.exe, Webapp.exe must stop at start-up before its
                // version line, so Run is used here and not StartWatching.
                File.Delete(programs.Path("Webapp_G.exe"));

                programs.Run("Webapp.exe");

                Assert.Contains("Webapp_G.exe is missing", programs.Log);
                Assert.False(programs.OutputContains("Version: 010.03"));
            }
        }

        [Theory]
        [InlineData("DelayInMilliseconds", "DelayInMilliseconds\t\"20000\"", "The value of line 6 of the config.txt is 20000.")]
        [InlineData("LogFile", "LogFile\t\"true\"", "The value of line 5 of the config.txt is true.")]
        [InlineData("DownloadPath", "DownloadPath\t\"./Missing\"", "The value of line 4 of the config.txt is ./Missing.")]
        [InlineData("Language", "Language\t\"XX\"", "The value of line 9 of the config.txt is XX.")]
        [InlineData("EsrPrint_Shift_Down_mm", "EsrPrint_Shift_Down_mm\t\"50.5\"", "The value of line 12 of the config.txt is 50.5.")]
        [InlineData("Language", "Lang\t\"EN\"", "The line 9 of the config.txt begins with Lang. However it must begin with the word Language")]
        [InlineData("Language", "Language\tEN", "The line 9 of the config.txt has a wrong format.")]
        public void AWrongConfigLineShowsItsMessageAndEndsTheProgram(string label, string line, string message)
        {
            using (var programs = new Programs())
            {
                // Each row names the label whose config.txt line is replaced, the whole new line
                // with its tab and quoted value, and the expected message. The message numbers the
                // line, for example 4 for DownloadPath and 9 for Language. The last two rows break
                // the label and the quotes instead of the value.
                programs.SetConfigLine(label, line);

                programs.Run("Webapp.exe");

                Assert.Contains(message, programs.Log);
                Assert.False(programs.OutputContains("Version: 010.03"));
            }
        }

        [Fact]
        public void AMissingLabelPrinterOrTrayIsOnlyAWarning()
        {
            using (var programs = new Programs())
            {
                programs.SetConfig("LabelPrinter", "Nope");
                programs.SetConfig("OrangePaperBin", "Tray 9");

                // StartWatching still asserts the version line, so these faults must not stop
                // start-up. End stops the program before the log is checked.
                Programs.End(StartWatching(programs));

                Assert.Contains("WARNING: Your label printer ''Nope'' was not found", programs.Log);
                Assert.Contains("the tray \"Tray 9\" for the perforated payment slip paper was not found", programs.Log);
            }
        }

        [Fact]
        public void ThePrinterFilesGetTheDefaultPrinterItsTraysAndTheShift()
        {
            using (var programs = new Programs())
            {
                programs.SetConfig("EsrPrint_Shift_Down_mm", "2");
                programs.SetConfig("EsrPrint_Shift_Right_mm", "-1.5");
                string folder = programs.Path("Sumex", "XmlManagers", "generalInvoiceRequestManager");
                string host = System.Net.Dns.GetHostName().ToUpper();
                // The detail printer file already holds a section for this host, in upper case,
                // naming another device. The test expects that section to be rewritten, not kept.
                File.WriteAllText(Path.Combine(folder, "generalinvoicerequest450_gr_detail_dt.vpd"), "[" + host + "]\r\nDeviceName=Old\r\n");

                Programs.End(StartWatching(programs));

                var printer = new PrinterSettings();
                // The default printer must have sources named Tray 1 and Tray 2, since Single
                // throws otherwise. The detail file is expected to use Tray 1's RawKind and the
                // summary file Tray 2's.
                int defaultTray = printer.PaperSources.Cast<PaperSource>().Single(source => source.SourceName == "Tray 1").RawKind;
                int tray2 = printer.PaperSources.Cast<PaperSource>().Single(source => source.SourceName == "Tray 2").RawKind;
                // The expected shift is the right shift first, then the down shift, each given as
                // millimetres times 1440/25.4 and rounded: -1.5 mm gives -85 and 2 mm gives 113.
                string shift = "[" + printer.PrinterName + "]\r\n$DOCUMENT_GLOBAL_SHIFT=-85,113\r\n";
                string settings = "[" + host + "]\r\nDeviceName=" + printer.PrinterName + "\r\nPortName=\r\nDriverName=" + printer.PrinterName + "\r\nDefaultSource=";
                Assert.Equal(settings + defaultTray + "\r\n" + shift, File.ReadAllText(Path.Combine(folder, "generalinvoicerequest450_gr_detail_dt.vpd")));
                // The summary file puts the shift section before the host section; the detail file
                // puts it after.
                Assert.Equal(shift + settings + tray2 + "\r\n", File.ReadAllText(Path.Combine(folder, "GeneralInvoiceRequest450_R_Summary_dt.vpd")));
            }
        }
    }
}
