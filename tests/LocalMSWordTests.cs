/*
 * Drives Webapp_W.exe end to end. Each test zips a small .docx template onto the LAN share and
 * writes a tab-separated job file into TestExtract___Temp4821. It then starts the helper on that
 * folder and opens the resulting document in the patient folder to check the filled XML. Template,
 * RunJob and Entry are used in that order, and Entry reads from the folder named on Header's
 * FolderName line. Extra snippet files beside the template on the share supply the pieces the
 * helper splices in: line templates, page breaks, image runs and relationships.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Webapp.Tests
{
    public class LocalMSWordTests
    {
        /// <summary>
        /// Job lines are a key, a tab and a value, each ended by CRLF; {0} takes the template name
        /// through string.Format, and callers append further key lines after FolderName.
        /// </summary>
        private const string Header = "Template\t{0}\r\nEdit\tEdit\r\nStoreDocument\tTRUE\r\nPrinter\tA4\r\nPatientID\t12345\r\nFolderName\t12345_Muster_Hans\r\n";

        /// <summary>A minimal .docx template on the share, as Word writes one.</summary>
        private static void Template(Programs programs, string name, string body, params string[] more)
        {
            // Writes the four package parts a .docx needs for one main document, with body placed
            // inside w:body unchanged; the rels part holds only the %RelationshipImagePath%
            // placeholder, which the camera test expects to become an image relationship, and the
            // pairs in more are appended because Programs.Zip reads its arguments two at a time.
            Programs.Zip(programs.Path("LAN", name + ".docx"), new[]
            {
                "[Content_Types].xml", "<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
                "_rels/.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                "word/document.xml", "<?xml version=\"1.0\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" + body + "</w:body></w:document>",
                "word/_rels/document.xml.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">%RelationshipImagePath%</Relationships>"
            }.Concat(more).ToArray());
        }

        private static void RunJob(Programs programs, string job)
        {
            // The folder and job.Webapp must exist before the helper starts, since StartHelper
            // points it at TestExtract___Temp plus 4821; WaitForExit presses Return every 0.7 s so
            // message boxes cannot hold the run past 60 s.
            Directory.CreateDirectory(programs.Path("TestExtract___Temp4821"));
            File.WriteAllText(programs.Path("TestExtract___Temp4821", "job.Webapp"), job);
            Assert.True(Programs.WaitForExit(programs.StartHelper("Webapp_W.exe", "4821"), 60));
        }

        private static string Entry(Programs programs, string document, string entry)
        {
            // GetEntry returns null for a missing part, so an absent entry fails the test with an
            // exception rather than an assertion.
            using (ZipArchive zip = ZipFile.OpenRead(programs.Path("LAN", "12345_Muster_Hans", document)))
            using (var reader = new StreamReader(zip.GetEntry(entry).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void FillsTheLetterAndNumbersEachOneInThePatientFolder()
        {
            using (var programs = new Programs())
            {
                // The placeholder is split across two runs and the text also holds a lone percent
                // sign, so the test checks that the value lands in the first run, the second run
                // disappears and "100%" stays as it is.
                Template(programs, "LETTER", "<w:p><w:r><w:t>100% for you. Dear %</w:t></w:r><w:r><w:t>PatientName%</w:t></w:r></w:p>");

                // Two runs of the same template: the expected LETTER_001 and LETTER_002 show that
                // each run adds the next three-digit number instead of overwriting.
                RunJob(programs, string.Format(Header, "LETTER") + "PatientName\tHans Muster\r\n");
                RunJob(programs, string.Format(Header, "LETTER") + "PatientName\tHans Muster-Meier\r\n");

                // OrderBy keeps the comparison independent of the order GetFiles returns.
                Assert.Equal(new[] { "LETTER_001.docx", "LETTER_002.docx" }, Directory.GetFiles(programs.Path("LAN", "12345_Muster_Hans")).Select(Path.GetFileName).OrderBy(name => name));
                Assert.Contains("<w:t>100% for you. Dear Hans Muster</w:t></w:r></w:p>", Entry(programs, "LETTER_001.docx", "word/document.xml"));
                Assert.Contains("Dear Hans Muster-Meier</w:t>", Entry(programs, "LETTER_002.docx", "word/document.xml"));
            }
        }

        [Fact]
        public void ASaleRepeatsTheLineTemplateWithANewPageBetween()
        {
            using (var programs = new Programs())
            {
                // %SoldMedicaments% is filled from MEDI_SELL_ONE_MEDICAMENT.xml once per
                // medicament, with MEDI_SELL_NEWPAGE.xml placed between the copies.
                Template(programs, "MEDI_SELL", "<w:p><w:r><w:t>%SoldMedicaments%</w:t></w:r></w:p>");
                File.WriteAllText(programs.Path("LAN", "MEDI_SELL_ONE_MEDICAMENT.xml"), "[%MName% %MQuantity% %MPrice%]");
                File.WriteAllText(programs.Path("LAN", "MEDI_SELL_NEWPAGE.xml"), "<w:br w:type=\"page\"/>");

                // Keys repeat here: the two MQuantity/MName/MPrice groups become two filled copies
                // of the line template, in job order.
                RunJob(programs, string.Format(Header, "MEDI_SELL")
                    + "MQuantity\t1 (Packung 1)\r\nMName\tAspirin\r\nMPrice\t12.50\r\n"
                    + "MQuantity\t3 (Packungen 3)\r\nMName\tDafalgan\r\nMPrice\t30.00\r\n");

                // The first group fills the bracket in name, quantity, price order, then comes the
                // page break, then the second group, whose price is expected with "Total: " in
                // front; everything stays inside the template's single w:t.
                Assert.Contains("<w:t>[Aspirin 1 (Packung 1) 12.50]<w:br w:type=\"page\"/>[Dafalgan 3 (Packungen 3) Total: 30.00]</w:t>",
                    Entry(programs, "MEDI_SELL_001.docx", "word/document.xml"));
            }
        }

        [Fact]
        public void ACameraJobMovesThePhotoIntoTheDocument()
        {
            using (var programs = new Programs())
            {
                // The template already holds a logo in word/media, so the photo is added beside an
                // existing media part.
                Template(programs, "CAMERA", "<w:p>%CameraTemplate%</w:p>", "word/media/logo.png", "logo");
                // %CameraRelationshipID% and %CameraImageName% are expected to become rIdphoto1
                // and photo1.png for photo1.jpg.
                File.WriteAllText(programs.Path("LAN", "CAMERA_ONE_IMAGE.xml"), "<w:r><w:drawing r:embed=\"%CameraRelationshipID%\"/></w:r>");
                File.WriteAllText(programs.Path("LAN", "CAMERA_ONE_IMAGE_RELATIONSHIP.xml"), "<Relationship Id=\"%CameraRelationshipID%\" Target=\"media/%CameraImageName%\"/>");
                Directory.CreateDirectory(programs.Path("TestExtract___Temp4821"));
                // The photo sits in the extract folder next to the job, where MCameraFileName
                // names it.
                File.WriteAllText(programs.Path("TestExtract___Temp4821", "photo1.jpg"), "the photo");

                RunJob(programs, string.Format(Header, "CAMERA") + "MCameraFileName\tphoto1.jpg\r\n");

                // The bytes are stored unchanged but under a .png name, and the .jpg must be gone
                // from the extract folder afterwards.
                Assert.Equal("the photo", Entry(programs, "CAMERA_001.docx", "word/media/photo1.png"));
                Assert.Contains("<Relationship Id=\"rIdphoto1\" Target=\"media/photo1.png\"/>", Entry(programs, "CAMERA_001.docx", "word/_rels/document.xml.rels"));
                Assert.Contains("<w:drawing r:embed=\"rIdphoto1\"/>", Entry(programs, "CAMERA_001.docx", "word/document.xml"));
                Assert.False(File.Exists(programs.Path("TestExtract___Temp4821", "photo1.jpg")));
            }
        }

        /// <summary>
        /// Each job differs from Header in one line: the first sets Edit to Show, the second writes
        /// Folder instead of FolderName.
        /// </summary>
        [Theory]
        [InlineData("Template\tLETTER\r\nEdit\tShow\r\nStoreDocument\tTRUE\r\nPrinter\tA4\r\nPatientID\t12345\r\nFolderName\t12345_Muster_Hans\r\n")]
        [InlineData("Template\tLETTER\r\nEdit\tEdit\r\nStoreDocument\tTRUE\r\nPrinter\tA4\r\nPatientID\t12345\r\nFolder\t12345_Muster_Hans\r\n")]
        public void AWrongJobFileEndsTheProgramWithoutADocument(string job)
        {
            using (var programs = new Programs())
            {
                Template(programs, "LETTER", "<w:p><w:r><w:t>%PatientName%</w:t></w:r></w:p>");

                RunJob(programs, job);

                // The template is the only entry left on the share, so neither a patient folder
                // nor a document was created.
                Assert.Equal(new[] { programs.Path("LAN", "LETTER.docx") }, Directory.GetFileSystemEntries(programs.Path("LAN")));
            }
        }
    }
}
