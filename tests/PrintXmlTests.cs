/*
 * Tests the bill printing path. Bill builds an invoice request with chosen processing and payload
 * attributes, debitor, reference and amount. The tests feed it to Webapp_U.exe inside a package,
 * to Webapp_B.exe from an extract folder, or straight to PrintXML.Program methods. The end-to-end
 * tests check printed.txt, the archive under LAN/PrintedBills and the removal of the Z file in
 * Downloads.
 */
using System.IO;
using System.Linq;
using System;
using System.Reflection;
using Xunit;

namespace Webapp.Tests
{
    public class PrintXmlTests
    {
        /// <summary>
        /// An empty file of this name is put in Downloads before each run, and the end-to-end tests
        /// assert it is gone afterwards.
        /// </summary>
        private const string ZFile = "Z_999_99_999999999_99999999_9.Webapp";

        /// <summary>A generalInvoiceRequest 4.50 bill: processing attributes, payload attributes, debitor, slip and amount.</summary>
        private static string Bill(string processing, string payload, string debitor, string reference, string amount)
        {
            // Processing and payload are spliced in as raw attribute text, so an empty processing
            // string gives a bare invoice:processing element.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<invoice:request xmlns:invoice=\"http://www.forum-datenaustausch.ch/invoice\" language=\"de\" modus=\"production\" validation_status=\"0\">"
                + "<invoice:processing " + processing + "/>"
                + "<invoice:payload type=\"invoice\" " + payload + "><invoice:body role=\"physician\" place=\"practice\">"
                + "<invoice:tiers_garant payment_period=\"P30D\">"
                + "<invoice:debitor><invoice:person><invoice:familyname>" + debitor + "</invoice:familyname><invoice:postal><invoice:zip>8000</invoice:zip><invoice:city>Zürich</invoice:city></invoice:postal></invoice:person></invoice:debitor>"
                + "<invoice:patient gender=\"female\" birthdate=\"1975-03-04T00:00:00\" ssn=\"756.1234.5678.97\"><invoice:person><invoice:familyname>Meier</invoice:familyname></invoice:person></invoice:patient>"
                + "<invoice:balance currency=\"CHF\" amount=\"" + amount + "\" amount_due=\"" + amount + "\"/>"
                + "</invoice:tiers_garant>"
                + "<invoice:esrQR type=\"esrQR\" iban=\"CH4431999123000889012\" reference_number=\"" + reference + "\"/>"
                + "</invoice:body></invoice:payload></invoice:request>";
        }

        private static void WriteBill(Programs programs, string name, string reference, string amount)
        {
            // Extract folder number 7 matches the StartHelper call of the negative-bill test.
            Directory.CreateDirectory(programs.Path("TestExtract___Temp7"));
            File.WriteAllText(programs.Path("TestExtract___Temp7", name + ".xml"), Bill("", "copy=\"0\" storno=\"0\"", "Garant", reference, amount));
            File.WriteAllText(programs.Path("Downloads", ZFile), "");
        }

        [Fact]
        public void APreviewBatchShowsEachBillsDetailAndReleasesTheZFile()
        {
            using (var programs = new Programs())
            {
                // The fifth underscore field, 44445555, names the extract folder that the test
                // waits to see removed.
                string package = "B_010_03_123456789_44445555_1.Webapp";
                string tg = Bill("", "copy=\"0\" storno=\"0\"", "Garant", "210000000003139471430009017", "120.00");
                string tp = Bill("", "copy=\"0\" storno=\"0\"", "Garant", "210000000003139471430009025", "80.50");
                Programs.Zip(programs.Path("Downloads", package), "B_TG_BM0_1_7601001302112_R1001_Q_PRINTPREVIEW.xml", tg, "B_TP_BM0_1_7601001302112_R1002_Q_PRINTPREVIEW.xml", tp);
                File.WriteAllText(programs.Path("Downloads", ZFile), "");

                // The last two arguments are the comma-joined config values and True, the same
                // form StartHelper passes.
                programs.Run("Webapp_U.exe", programs.Path("Downloads", package), package, programs.Settings, "True");
                // The extract folder's removal marks the bills as handled, which happens after
                // Webapp_U.exe itself has ended.
                Assert.True(Programs.WaitFor(() => !Directory.Exists(programs.Path("TestExtract___Temp44445555")), 60));

                // The field before each line's first tab is cut off, and sorting removes any
                // dependence on print order. The debitor reads as family name, an empty field,
                // then zip and city.
                Assert.Equal(new[]
                {
                    "detail()\tpreview=yes\tdebitor=Garant, , 8000 Zürich\treference=210000000003139471430009017\tamount=120.00\ttitle={DOCUMENT_TITLE_DETAIL}",
                    "detail()\tpreview=yes\tdebitor=Garant, , 8000 Zürich\treference=210000000003139471430009025\tamount=80.50\ttitle={DOCUMENT_TITLE_DETAIL}"
                }, File.ReadAllLines(programs.Path("printed.txt")).Select(line => line.Substring(line.IndexOf('\t') + 1)).OrderBy(line => line));
                Assert.False(File.Exists(programs.Path("Downloads", ZFile)));
                // Archived files start with the R-number field of the bill's name, taken here as
                // the part before the first underscore.
                Assert.Equal(new[] { "R1001", "R1002" }, Directory.GetFiles(programs.Path("LAN", "PrintedBills")).Select(file => Path.GetFileName(file).Split('_')[0]).OrderBy(name => name));
            }
        }

        [Fact]
        public void ANegativeBillIsArchivedUnderItsOwnNameAndNotPrinted()
        {
            using (var programs = new Programs())
            {
                // The name carries R4001 and later R4001N; the archive file starts with R4001N,
                // and the negative amount leaves no printed.txt at all.
                WriteBill(programs, "B_TP_BM0_1_7601001302112_R4001_Q_R4001N_NEGATIVE", "1", "-20.00");

                Assert.True(Programs.WaitForExit(programs.StartHelper("Webapp_B.exe", "7"), 60));

                Assert.Equal("R4001N", Path.GetFileName(Directory.GetFiles(programs.Path("LAN", "PrintedBills")).Single()).Split('_')[0]);
                Assert.False(File.Exists(programs.Path("printed.txt")));
                Assert.False(File.Exists(programs.Path("Downloads", ZFile)));
            }
        }

        /// <summary>
        /// Rows give status (1 also makes the second argument true), payload, billing mode, tier,
        /// processing and the expected result. For example, a TP bill in mode 1 prints here with
        /// print_at_intermediate="0" but not with "1" or with the attribute left out.
        /// </summary>
        [Theory]
        [InlineData(0, "copy=\"0\" storno=\"0\"", 2, "TP", "", true)]
        [InlineData(1, "copy=\"1\" storno=\"0\"", 2, "TP", "", true)]
        [InlineData(1, "copy=\"1\" storno=\"1\"", 2, "TP", "", false)]
        [InlineData(1, "copy=\"0\" storno=\"0\"", 0, "TP", "", true)]
        [InlineData(2, "copy=\"0\" storno=\"0\"", 1, "TG", "print_at_intermediate=\"1\"", true)]
        [InlineData(1, "copy=\"0\" storno=\"0\"", 1, "TP", "print_at_intermediate=\"0\"", true)]
        [InlineData(1, "copy=\"0\" storno=\"0\"", 1, "TP", "print_at_intermediate=\"1\"", false)]
        [InlineData(1, "copy=\"0\" storno=\"0\"", 1, "TP", "", false)]
        public void WhichBillsThisPcPrints(int status, string payload, int mode, string tier, string processing, bool printsHere)
        {
            // The method reads the bill from a path, so a temp file is written and deleted in
            // finally even when the assertion fails.
            string xml = Path.GetTempFileName();
            try
            {
                File.WriteAllText(xml, Bill(processing, payload, "Garant", "1", "1.00"));

                // Called by reflection: its last parameter is an embedded interop type of the invoice component.
                MethodInfo printViaLocalPrinter = typeof(PrintXML.Program).GetMethod("printViaLocalPrinter");
                // Enum.ToObject builds the value 0 of whatever enum the seventh parameter has.
                object no = Enum.ToObject(printViaLocalPrinter.GetParameters()[6].ParameterType, 0);
                // Arguments in order: path, status equals 1, status, mode, tier, false and the
                // zero enum value; the null target fits a static method.
                Assert.Equal(printsHere, printViaLocalPrinter.Invoke(null, new object[] { xml, status == 1, status, mode, tier, false, no }));
            }
            finally
            {
                File.Delete(xml);
            }
        }

        /// <summary>
        /// The mode comes from the third field, BM0/BM1/BM2; the trailing BM1 in the first row
        /// leaves the result at 2.
        /// </summary>
        [Theory]
        [InlineData("B_TP_BM2_1_TC_R1_Q_BM1", 2)]
        [InlineData("B_TP_BM1_1_TC_R1_Q", 1)]
        [InlineData("B_TP_BM0_1_TC_R1_Q", 0)]
        public void TheBillingModeComesFromTheName(string name, int mode)
        {
            Assert.Equal(mode, PrintXML.Program.getBillingMode(name));
        }
    }
}
