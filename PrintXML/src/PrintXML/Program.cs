/*
 * Reads the invoice XML files from a temporary extract folder, prints each bill through the
 * general invoice request manager library, archives the printed files and removes the batch's
 * leftovers. Main builds ConfigSettings from the command line and checks whether the batch is a
 * preview. It then runs one or two passes over the folder: printWhitePart alone, printOrangePart
 * followed by printWhitePart, or printOrangeAndWhiteParts, depending on OrangePaperBinSettings.
 * Each pass calls PrintBill once per file with a paper label, and PrintBill decides from the
 * underscore-separated name fields and the XML attributes what to print. The only state shared
 * between the steps is the folder contents on disk, which every pass lists again, and the file
 * logging that WriteToLog gates on the config.
 */
using PrintXML;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Collections;
using System.Security.Principal;
using System.Globalization;
using System.Drawing.Printing;
using GENERALINVOICEREQUESTMANAGER450Lib;

namespace PrintXML
{
    /// <summary>
    /// Holds only static members, so every value travels through parameters. The
    /// underscore-separated fields of a bill's file name are read by position: field 3 is the
    /// numeric original-or-reminder status, field 4 the TC code, field 5 the archive name, field 6
    /// the QR marker and field 7 the archive name for negative bills.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Appends one timestamped line to log.txt in the startup folder. Entries are written only
        /// when LogFileSettings is "TRUE" in any letter case or exactly "2", or when alwaysLog is
        /// set, so a value of "1" leaves this log off. A type of true marks the entry "&gt;--" and
        /// false marks it "&gt;&gt;&gt;".
        /// </summary>
        private static void WriteToLog(bool type, string message, string filename, bool alwaysLog, ConfigSettings config)
        {
            var typeMarker = "";
            string path = Path.Combine(Application.StartupPath, "log.txt");
            // The timestamp is taken once, before any retry, so an entry that needed retries still
            // carries the time of the call.
            var dt = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
            if (type == true)
            {
                typeMarker = ">--";
            }
            else
            {
                typeMarker = ">>>";
            }
            if (filename == "")
            {
                filename = "     ";
            }

            // ToUpper lets "true" or "True" also enable logging, while the "2" test is an exact
            // comparison.
            if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings == "2" || alwaysLog)               
            {
                // The file is created and its stream closed at once, so the append below does not
                // find the file held open by this process's own handle.
                if (File.Exists(Path.Combine(Application.StartupPath, "log.txt")) == false)
                {
                    File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                }
                
                // A failed append is retried up to 10 times, 10 ms apart, so a log file locked by
                // another writer delays the caller without hanging it. try_num records how many
                // attempts failed.
                bool done = false;
                int try_num = 0;
                // A finished line looks like "<dd-MM-yyyy HH:mm:ss.fffff> PRNT V111
                // >--message no. of tries:0". Because every append starts with CRLF, the file
                // begins with an empty line.
                var ln = dt + " " + "PRNT V111" + "       " + typeMarker + message;
                while (done == false)
                {
                    try
                    {
                        // try_num in the text counts the failed attempts that came first, so two
                        // failures followed by a success write "no. of tries:2".
                        File.AppendAllText(path, "\r\n" + ln + " " + "no. of tries:" + try_num);
                        done = true;
                    }
                    catch 
                    {
                        // After ten counted failures, the eleventh failure ends the loop and drops
                        // the entry without throwing to the caller.
                        if (try_num < 10)
                        {
                            try_num++;
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                            done = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the text for a language code by exact, case-sensitive match against EN, DE, FR,
        /// IT and RU. Any other code falls back to the English argument, and that includes "de", an
        /// empty string or null.
        /// </summary>
        public static string TranslatedString(string Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> trans = new Dictionary<string, string>();
            string[] allLanguages = { "EN", "DE", "IT", "FR", "RU" };
            var foundString = "";
            trans["EN"] = EN;
            trans["DE"] = DE;
            trans["FR"] = FR;
            trans["IT"] = IT;
            trans["RU"] = RU;
            
            // A null Language makes Contains return false, so it also takes the English branch
            // instead of failing on the dictionary lookup.
            if (allLanguages.Contains(Language))
            {
                foundString = trans[Language];
            }
            else
            {
                foundString = trans["EN"];
            }
            return foundString;
        }
        
        /// <summary>
        /// Searches the default printer's paper sources for one whose SourceName equals
        /// OrangePaperBinValue exactly, and returns that source's RawKind as a string. Every source
        /// name is added to the caller's paperTrays list in quotes, so the list keeps growing
        /// across calls. Without a match the method returns "notFound". When getnames is true it
        /// appends every entry of paperTrays, one per line, so a printer with trays A and B gives
        /// "notFound\n\"A\"\n\"B\"".
        /// </summary>
        public static string checkPrinterTray(string OrangePaperBinValue, ref ArrayList paperTrays, bool getnames, ConfigSettings config) 
        {
            WriteToLog(true, "Checking printer tray", "", false, config);
            PrintDocument printDoc = new PrintDocument();
            PaperSource paperSource = printDoc.DefaultPageSettings.PaperSource;
            String paperSourceToSetName = "notFound";
            WriteToLog(true, "OrangePaperBinValue:" + OrangePaperBinValue, "", false, config);

            paperSource = printDoc.DefaultPageSettings.PaperSource;
            // Walks the printer's sources by index from 0 to Count-1. A printer that reports no
            // sources leaves the result at "notFound".
            for (int counter = 0; counter <= (printDoc.PrinterSettings.PaperSources.Count - 1); counter++)
            {
                paperSource = printDoc.PrinterSettings.PaperSources[counter];
                WriteToLog(true, "collect Printer trays: " + paperSource.SourceName.ToString(), "", false, config);
                paperTrays.Add("\"" + paperSource.SourceName + "\"");
                // The match is case-sensitive and does not stop the loop, so if two sources share
                // the name the later one's RawKind wins.
                if (paperSource.SourceName == OrangePaperBinValue)
                {
                    WriteToLog(true, "found printer tray: " + paperSource.SourceName.ToString(), "", false, config);
                    paperSourceToSetName = paperSource.RawKind.ToString();
                }
            }

            // Main calls this with getnames false, so on that path an unmatched name comes back as
            // the bare string "notFound", which is not empty.
            if (paperSourceToSetName == "notFound")
            {
                if (getnames == true)
                {
                    foreach (var paper in paperTrays)
                    {
                        paperSourceToSetName = paperSourceToSetName + "\n" + paper;
                    }
                }
            }
            WriteToLog(true, "match for printer tray: " + paperSourceToSetName, "", false, config);
            return paperSourceToSetName;
        }

        /// <summary>
        /// Enables QR printing only when the marker field is exactly "Q". A lowercase "q", an empty
        /// field or any other value selects the classic slip.
        /// </summary>
        public static bool checkForQRCodePrinting(string[] fileNameData, String forQRCodePrinting, ConfigSettings config) {
            bool isQRCode = false;
            if (forQRCodePrinting == "Q") {
                WriteToLog(true, "For QRCode printing.", "", false, config);
                isQRCode = true;
            }
            else {
                WriteToLog(true, "Does not match our QR code indicator. So, we will not print the bill in QR code feature. ", "", false, config);
                isQRCode = false;
            }    
            return isQRCode;
        }

        /// <summary>
        /// Rewrites a detail template inside the SUMEX directory in place, replacing every
        /// occurrence of the old title text with the new one. The file is shared, so the change
        /// applies to everything that prints with this template until it is reverted.
        /// printAPatientCopyForTPBill pairs two calls to this method around the copy print.
        /// </summary>
        public static void updatePatientCopyDocumentTitle(String oldDocumentTitleDetail, String newDocumentTitleDetail, ConfigSettings config) {

            String vpdFilenameDetail = config.SUMEX_DirSettings + "\\XmlManagers\\generalInvoiceRequestManager\\generalInvoiceRequest450_GR_Detail_dt.vps";
            // The file is read and written with Encoding.Default, so the replacement round-trips
            // only characters that encoding can hold, such as the umlaut in the copy title.
            string vpdcontentDetail = File.ReadAllText(vpdFilenameDetail, System.Text.Encoding.Default);
            // String.Replace swaps all matches. When the old text is absent, the file is written
            // back unchanged.
            vpdcontentDetail = vpdcontentDetail.Replace(oldDocumentTitleDetail, newDocumentTitleDetail);
            File.WriteAllText(vpdFilenameDetail, vpdcontentDetail, System.Text.Encoding.Default);
        
        }
        /// <summary>
        /// Removes a file or, with isDirectory true, a whole directory tree. The item goes to the
        /// recycle bin only when the config file exists in the startup folder and LogFileSettings
        /// is exactly "TRUE", "1" or "2". In every other case it is deleted permanently. Exceptions
        /// are not caught here, so callers must handle a missing or locked path.
        /// </summary>
        public static void permanentDeleteOrRecycleBin(bool isDirectory, String file, ConfigSettings config) 
        {
            // The check tests for config.configFilename next to the executable, not the settings
            // already held in memory.
            if (File.Exists(Path.Combine(Application.StartupPath, config.configFilename)) == true)
            {
                // This comparison is case-sensitive, unlike the one in WriteToLog, so "true" in
                // lowercase means permanent deletion.
                if (config.LogFileSettings == "TRUE" || config.LogFileSettings == "1" || config.LogFileSettings == "2")
                {
                    if (isDirectory == true)
                    {
                        FileSystem.DeleteDirectory(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    else {
                        FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                }
                else
                {
                    if (isDirectory == true)
                    {
                        Directory.Delete(file, true);
                    }
                    else
                    {
                        File.Delete(file);
                    }
                }
            }
            else {
                // With no config file beside the program, deletion is always permanent, whatever
                // LogFileSettings says.
                if (isDirectory == true)
                {
                    Directory.Delete(file, true);
                }
                else {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Deletes the Z file, named by Defaults.ZFilenameWithouExtension with WEB_APP_NAMESettings
        /// as its extension, in the download folder. The loop has no attempt limit: it returns only
        /// after a File.Delete call completes without throwing. File.Delete does not throw when the
        /// file itself is absent, so a file that is already gone counts as done at the first
        /// attempt.
        /// </summary>
        public static void deleteZFile(ConfigSettings config) 
        {
            // zFilePath holds the same path that is rebuilt inline in the log call and in the
            // delete below.
            string zFilePath = Path.Combine(config.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + config.WEB_APP_NAMESettings);

            bool done = false;
            var backOff = 59;

            while (done == false)
            {
                try
                {
                    WriteToLog(true, "Z file loc: " + Path.Combine(config.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + config.WEB_APP_NAMESettings), "", false, config);
                    // Forcing a collection and waiting for finalizers gives unreachable objects
                    // whose finalizers release handles, such as the library objects dropped at the
                    // end of PrintBill, a chance to close them before the delete.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(Path.Combine(config.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + config.WEB_APP_NAMESettings));
                    done = true;
                    WriteToLog(true, "Successfully deleted the Z file...", "", false, config);
                }
                catch (Exception ex)
                {
                    // Failures are logged with alwaysLog set, so they reach log.txt even when
                    // normal logging is off.
                    WriteToLog(false, "FAILED!!!! Trying to delete Z file again..." + ex.ToString(), "", true, config);
                    /* Back off */
                    backOff = Convert.ToInt32(backOff + Math.Min(Math.Ceiling(backOff * (0.9 + randomFloat())), 2931));
                    // The wait grows by about 1.9 times per failure: from 59 it becomes 59 +
                    // ceil(59 × 0.90…) = 59 + 54 = 113 ms, then 113 + 102 or 103 = 215 or 216 ms.
                    // The increment is capped at 2931, so once backOff passes about 3257 each
                    // retry waits exactly 2931 ms longer than the last.
                    System.Threading.Thread.Sleep(backOff);
                    done = false;
                }
            }
        }

        /// <summary>
        /// Returns a value in [0, 0.01), which adds at most 1% jitter to the 0.9 factor in
        /// deleteZFile's back-off.
        /// </summary>
        static double randomFloat()
        {
            Random random = new Random();
            // NextDouble is in [0, 1), and dividing by 100 scales the value into the jitter range.
            return random.NextDouble() / 100;
        }

        /// <summary>
        /// Looks at every XML in the extract folder and keeps the result of the last one
        /// in name order, so a batch counts as a preview only if that file's name holds PRINTPREVIEW.
        /// With no files the value passed in is returned unchanged. The inputfile argument is
        /// overwritten locally and never reaches the caller.
        /// </summary>
        public static YesNoType checkBillForPrintPreview(string[] inputfile, String pathDirectory, String secondrandomNumber, ref YesNoType PrintPreview) {
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            // Sorting ordinally and ignoring case makes the last file deterministic. With
            // "A_PRINTPREVIEW.xml" and "b.xml" the loop ends on b.xml, so the result is enNo.
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml").OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToArray();
            foreach (var sFile in xmlFiles)
            {
                //Process all file names one at a time.
                inputfile = new[] { sFile.ToString() };
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
                // The match is case-sensitive, so "printpreview" in a name does not mark a
                // preview. When PrintBill calls this, the folder may already hold files that
                // earlier iterations of the running pass renamed to timestamps.
                if (fileNameParsed.Contains("PRINTPREVIEW"))
                {
                    PrintPreview = YesNoType.enYes;
                }
                else {
                    PrintPreview = YesNoType.enNo;
                }
            }
            return PrintPreview;
        }

        /// <summary>
        /// Reads the payment slip data from a result object, through GetEsrQR when isQRCode is set
        /// and through GetEsr otherwise. Every ref argument is overwritten by the out values.
        /// PrintBill passes its two address variables in swapped order here and swaps them again
        /// when calling QrCodeOrOrangeForm. The two swaps cancel, so changing only one call would
        /// exchange the addresses.
        /// </summary>
        public static void getEsrOrEsrQR(bool isQRCode, ref GeneralInvoiceResult generalInvoiceResult, ref EsrType peEsrType, ref String pbstrParticipantNumber, ref String pbstrReferenceNumber, ref String pbstrBankAccount, ref Address pIAddress, ref Address ppICreditorAddress, ref int lPaymentPeriod) {
            if (isQRCode)
            {
                // The EsrType read here is not carried forward. QrCodeOrOrangeForm sets its own
                // fixed type.
                generalInvoiceResult.GetEsrQR(
                    out peEsrType,
                    out pbstrParticipantNumber,
                    out pbstrReferenceNumber,
                    out pbstrBankAccount,
                    out pIAddress,
                    out ppICreditorAddress,
                    out lPaymentPeriod);
            }
            else {
                generalInvoiceResult.GetEsr(
                    out peEsrType,
                    out pbstrParticipantNumber,
                    out pbstrReferenceNumber,
                    out pbstrBankAccount,
                    out pIAddress,
                    out ppICreditorAddress,
                    out lPaymentPeriod);
            }
            
        }
        
        /// <summary>
        /// Writes the slip data back into the manager's request object. The QR path always uses
        /// EsrType.enEsrQR with SetEsrQR, and the other path always uses en9to16or27 with SetEsr,
        /// whatever type was read. bStatus receives the library's return value.
        /// </summary>
        public static void QrCodeOrOrangeForm(bool isQRCode, ref GeneralInvoiceRequest generalInvoiceRequestEx, ref bool bStatus, String pbstrParticipantNumber, String pbstrReferenceNumber, String pbstrBankAccount, Address pIAddress, Address ppICreditorAddress, int lPaymentPeriod)
        {
            if (isQRCode) {
                bStatus = generalInvoiceRequestEx.SetEsrQR(
                EsrType.enEsrQR,
                pbstrParticipantNumber,
                pbstrReferenceNumber,
                pbstrBankAccount,
                pIAddress,
                ppICreditorAddress,
                lPaymentPeriod);
                
            }
            else {
                // The classic slip path passes the same numbers, addresses and payment period as
                // the QR path. Only the type and the method differ.
                bStatus = generalInvoiceRequestEx.SetEsr(
                EsrType.en9to16or27,
                pbstrParticipantNumber,
                pbstrReferenceNumber,
                pbstrBankAccount,
                pIAddress,
                ppICreditorAddress,
                lPaymentPeriod);
                    
            }

        }

        /// <summary>
        /// Prints an extra copy of a TP bill addressed to the patient. This happens only when the
        /// run is not a preview, the status field is 1, and the bill's invoice:processing element
        /// has a print_copy_to_guarantor attribute equal to "0" or "false". The copy is printed
        /// under a changed title: the shared detail template is edited first and restored in a
        /// finally block. In between, the debitor, slip, request and processing settings are
        /// replaced before Print is called with the template name passed in.
        /// </summary>
        public static void printAPatientCopyForTPBill(ref GeneralInvoiceRequestManager GeneralInvoiceRequestManager, ref GeneralInvoiceRequest generalInvoiceRequestEx, ref GeneralInvoiceRequest GeneralInvoiceRequest, ref GeneralInvoiceResult GeneralInvoiceResult, bool isQRCode, YesNoType PrintPreview, int isBillOriginalOrReminder, YesNoType ePrintGuarantorCopy,
            ref bool bStatus, SexType peSexType, System.DateTime pdBirthdate, string pbstrSSN, Address ppIAddress, String getTCCodeFromFileName, String whitePaperTemplate, int ExcludeAttributes, YesNoType AddressRight, YesNoType SortTimeTariff, String SenderID, int Timestamp,
            ConfigSettings config, Boolean printOnLocalPrinter, string xmlFullPath) {

            XmlDocument doc = new XmlDocument();
            // The bill's XML is parsed again here, separately from the library's own LoadXML, just
            // to read one attribute.
            doc.Load(xmlFullPath);

            XmlElement rootRootElement = doc.DocumentElement;
            // The root must have an invoice:processing child. Without it, invoiceProcessing is
            // null and the Attributes access below throws.
            XmlElement invoiceProcessing = rootRootElement["invoice:processing"];
            bool print_copy_to_guarantor_found = false;

            String print_copy_to_guarantor = "1";
            // A missing attribute leaves print_copy_to_guarantor_found false, and then no copy is
            // printed even though the default text is "1".
            if (invoiceProcessing.Attributes["print_copy_to_guarantor"] != null)
            {
                print_copy_to_guarantor = invoiceProcessing.GetAttribute("print_copy_to_guarantor");
                print_copy_to_guarantor_found = true;
            }

            // The & operators evaluate all four plain booleans. Examples: status 2 is skipped as a
            // reminder, and print_copy_to_guarantor="1" is skipped. A value of "False" with a
            // capital F also does not match.
            if ((PrintPreview == YesNoType.enNo) & (isBillOriginalOrReminder == 1) & (print_copy_to_guarantor_found == true) & (print_copy_to_guarantor == "0" || print_copy_to_guarantor == "false"))
            {
                WriteToLog(true, "Trying to prnt a copy of TP Bill", "", false, config);
                String oldDocumentTitleDetail = "{DOCUMENT_TITLE_DETAIL}";
                String newDocumentTitleDetail = "TP-Rechnung (Kopie für den Patienten)";
                // The title swap happens before the try, so if this rewrite itself throws, the
                // finally block does not run and nothing is restored.
                updatePatientCopyDocumentTitle(oldDocumentTitleDetail, newDocumentTitleDetail, config);
                try
                {
                    // The patient's sex, birthdate, SSN and address come from the result object
                    // passed in. In PrintBill that is the result returned by the preceding print,
                    // or the loaded one if no print ran.
                    bStatus = (GeneralInvoiceResult.GetPatient(
                        out peSexType,
                        out pdBirthdate,
                        out pbstrSSN,
                        out ppIAddress));
                    // Dots are stripped before the SSN is used as the debitor identifier, so
                    // "12.34.56" becomes "123456". A null SSN would throw here, and the finally
                    // block would still restore the title.
                    String patient_SSN_without_dots = pbstrSSN.Replace(".", "");
                    bStatus = GeneralInvoiceRequest.SetDebitor(
                        patient_SSN_without_dots,
                        ppIAddress);
                    // The copy's slip gets empty participant, reference and account values, the
                    // patient address in both address slots and a payment period of 0. The type
                    // passed is en9to16or27 even though the method called is SetEsrQR.
                    bStatus = generalInvoiceRequestEx.SetEsrQR(
                        EsrType.en9to16or27,
                        "",
                        "",
                        "",
                        ppIAddress,
                        ppIAddress,
                        0);
                    // SetEsrQR and SetRequest go to the manager's request object, while SetDebitor
                    // and SetProcessing go to the request that LoadXML returned.
                    bStatus = generalInvoiceRequestEx.SetRequest(
                        RoleType.enRolePhysician,
                        PlaceType.enPlacePractice, "",
                        YesNoType.enNo,
                        YesNoType.enYes,
                        "EXTIKTRANS");
                    // Both processing flags are enYes for the copy, with the bill's TC code from
                    // file name field 4.
                    bStatus = (GeneralInvoiceRequest.SetProcessing(
                        YesNoType.enYes,
                        YesNoType.enYes,
                        getTCCodeFromFileName));
                    // The copy is always printed with preview off. The out result replaces the
                    // caller's result, because the parameter is passed by ref.
                    bStatus = (GeneralInvoiceRequestManager.Print(
                        whitePaperTemplate,
                        ExcludeAttributes,
                        YesNoType.enNo,
                        AddressRight,
                        SortTimeTariff,
                        SenderID,
                        ref Timestamp,
                        out GeneralInvoiceResult));
                }
                finally
                {
                    // Restores the placeholder so later bills show the template's own title, also
                    // when the copy fails.
                    oldDocumentTitleDetail = "TP-Rechnung (Kopie für den Patienten)";
                    newDocumentTitleDetail = "{DOCUMENT_TITLE_DETAIL}";
                    updatePatientCopyDocumentTitle(oldDocumentTitleDetail, newDocumentTitleDetail, config);
                }

                WriteToLog(true, "Trying to prnt a copy of TP Bill", "", false, config);
            }

        }

        /// <summary>
        /// Counts the bills in the extract folder whose names contain "_tg_" or "_TG_". A
        /// mixed-case form such as "_Tg_" is not counted. Names containing NEGATIVE are archived
        /// and the folder is deleted instead of being counted, so a negative TG bill adds nothing.
        /// Main calls this only after checkForNegativeBill found no NEGATIVE name.
        /// </summary>
        public static int countTGBills(string[] inputfile, String pathDirectory, String secondrandomNumber, ConfigSettings config) {
            int totalTGBills = 0;
            int totalProcessedBills = 0;
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            // The listing order comes from the file system, unlike the sorted listing in
            // checkBillForPrintPreview.
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml");

            // Both count lines are forced into the log when the batch has more than one file.
            WriteToLog(true, "Total XML bills:" + Convert.ToString((xmlFiles.Length)), "", (xmlFiles.Length > 1), config);
            foreach (var sFile in xmlFiles)
            {
                totalProcessedBills = totalProcessedBills + 1; 
                //Process all file names one at a time.
                inputfile = new[] { sFile.ToString() };
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
                WriteToLog(true, "inputfile: " + inputfile[0], "", false, config);
                WriteToLog(true, "Path.GetFileName(inputfile(0): " + System.IO.Path.GetFileName(inputfile[0]), "", false, config);
                string[] fileNameData = fileNameParsed.Split('_');
                
                var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                if (fileNameParsed.Contains("NEGATIVE")) {
                    // Field 7 is read inside the try, so a name with fewer than eight underscore
                    // fields fails here as a logged move error instead of ending the program.
                    try
                    {
                        //unlike extract, no need to check if file already exists coz there will always be a unique timestamp added
                        File.Move(inputfile[0], pathDirectory + "\\PrintedBills\\" + fileNameData[7] + "_" + datetime + ".xml");
                        WriteToLog(true, "Trying to move the Negative Bill...File Moved Successfully!" + inputfile[0], "", false, config);
                    }
                    catch (Exception excep)
                    {
                        WriteToLog(true, "Trying to move the Negative Bill...ERROR: File Moved Unsuccessfully!" + inputfile[0] + excep.ToString(), "", false, config);
                    }

                    try
                    {
                        permanentDeleteOrRecycleBin(true, tempDir, config);
                        WriteToLog(true, "TestExtractFolder dir deleted Successfully!", "", false, config);
                    }
                    catch (Exception excep)
                    {
                        WriteToLog(true, "ERROR: Delete Unsuccessfully!" + tempDir + excep.ToString(), "", false, config);
                    }
                }
                else if (fileNameParsed.Contains("_tg_") | fileNameParsed.Contains("_TG_"))
                {
                    totalTGBills = totalTGBills + 1;
                }
            }
            WriteToLog(true, "Total processed XML bills:" + totalProcessedBills.ToString(), "", (xmlFiles.Length > 1), config);
            return totalTGBills;
        }

        /// <summary>
        /// Prints the orange summary part of every TG bill in the extract folder through PrintBill,
        /// sharing one prompt flag across the pass. Every file name must split into at least six
        /// underscore fields, because fields 0 to 5 are logged before any check. A shorter name
        /// throws and ends in the unhandled-exception handler.
        /// </summary>
        public static void printOrangePart(string[] inputfile, int totalTGBills, String paperTray, String pathDirectory, String secondrandomNumber, ConfigSettings config) {
            var bstrEAN = "";
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            // Non-TG files are listed too, and they still pass through the field logging and the
            // rename check below.
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml");
            var alreadyShownThePopUp = false;
            foreach (var sFile in xmlFiles)
            {
                WriteToLog(true, "printOrangePart file being processed: " + sFile.ToString(), "", false, config);
                //Process all file names one at a time.
                inputfile = new[] { sFile.ToString() };
                WriteToLog(true, "Filename: " + inputfile[0], "", false, config);
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
                // The fields are split once here and used for both logging and the rename target.
                string[] fileNameData = fileNameParsed.Split('_');
                WriteToLog(true, "fileNameData: " + fileNameData[0], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[1], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[2], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[3], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[4], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[5], "", false, config);
                var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

                /* Check if file is TG */
                if (fileNameParsed.Contains("_tg_") | fileNameParsed.Contains("_TG_")) {
                    WriteToLog(true, "Directory.GetFiles:_tg_" + sFile.ToString(), "", false, config);
                    // Starting the pass with alreadyShownThePopUp false lets PrintBill show the
                    // load-orange-paper prompt once, before the first real local TG print.
                    // totalTGBills is quoted in that prompt.
                    PrintBill(sFile, "Orange", paperTray, ref bstrEAN, pathDirectory, secondrandomNumber, config, ref alreadyShownThePopUp, totalTGBills);
                
                }

                // The rename only runs when totalTGBills is below 1, and Main calls this pass only
                // with a positive count, so on that path the files stay in place for
                // printWhitePart. The destination has no folder, so it would resolve against the
                // current directory.
                if (System.IO.File.Exists(sFile) && totalTGBills < 1)
                {
                    WriteToLog(true, "RenameFile: " + fileNameData[5] + "_" + datetime + ".xml", "", false, config);
                    System.IO.File.Move(sFile, fileNameData[5] + "_" + datetime + ".xml");
                }
            }
        }

        /// <summary>
        /// Prints the white part of every bill in the extract folder, then takes each file out of
        /// the folder's naming scheme and archives originals and qualifying reminders to
        /// PrintedBills. Main uses this pass for previews, for one-bin TP-only batches and after
        /// printOrangePart. TG bills print their detail part here. TP bills print their bill and
        /// possibly a patient copy.
        /// </summary>
        public static void printWhitePart(string[] inputfile, String paperTray, String pathDirectory, String secondrandomNumber, ConfigSettings config)
        {
            WriteToLog(true, "DEBUG_NOT_CLOSING inside printWhitePart()...", "", false, config);
            var bstrEAN = "";
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            // The list is taken once, so the timestamp-named files this loop creates in the same
            // folder are not processed again in this pass.
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml");
            // The flag starts false, so the switch-to-white prompt in PrintBill can appear once
            // per pass. It appears only when the first TG bill is reached, so TP bills listed
            // before it print without a prompt.
            var alreadyShownThePopUp = false;
            foreach (var sFile in xmlFiles)
            {
                //Process all file names one at a time.
                inputfile = new[] { sFile.ToString() };
                WriteToLog(true, "Filename: " + inputfile[0], "", false, config);
                WriteToLog(true, "Filename(sFile): " + sFile, "", false, config);
                var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // The millisecond timestamp is both the new name in the extract folder and the
                // suffix of the archive name. If two files got the same timestamp, the second move
                // would throw because the target exists.
                var newFilename = System.IO.Path.Combine(tempDir, datetime + ".xml");
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
                var billingMode = getBillingMode(fileNameParsed);
                var extractPath = tempDir + "\\" + System.IO.Path.GetFileName(inputfile[0]);
                var doc = new XmlDocument();
                // The root must have an invoice:payload child, or the attribute checks below
                // throw.
                doc.Load(extractPath);
                XmlElement payload = doc.DocumentElement["invoice:payload"];

                //Bill Status
                String billStorno = "";
                if (payload.Attributes["storno"] != null)
                {
                    billStorno = payload.GetAttribute("storno");
                }

                //Bill Copy
                String billCopy = "";
                if (payload.Attributes["copy"] != null)
                {
                    billCopy = payload.GetAttribute("copy");
                }

                WriteToLog(true, "DEBUG_NOT_CLOSING Before PrintBill()...", "", false, config);
                // The fifth-from-last argument of 0 is the TG count that the orange prompt would
                // quote. This pass passes "White", so that prompt is not reached.
                PrintBill(sFile, "White", paperTray, ref bstrEAN, pathDirectory, secondrandomNumber, config, ref alreadyShownThePopUp, 0);
                WriteToLog(true, "DEBUG_NOT_CLOSING After PrintBill()...", "", false, config);

                //Rename the file so no other process would catch it
                System.IO.File.Move(sFile, newFilename);
                WriteToLog(true, "Filename(renamed): " + datetime + ".xml", "", false, config);

                // PrintedBillsFile points at the renamed file, newFilename.
                var PrintedBillsFile = new FileInfo(tempDir + "\\" + datetime + ".xml");
                    
                // Fields 0 to 5 must exist and field 3 must be numeric. Otherwise the logging or
                // Convert.ToInt32 throws after the bill has already been printed and renamed.
                string[] fileNameData = fileNameParsed.Split('_');
                WriteToLog(true, "fileNameData: " + fileNameData[0], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[1], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[2], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[3], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[4], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[5], "", false, config);

                // Field 3 is the original-or-reminder status. In PrintBill, 1 means original and
                // anything else not original.
                var original_or_reminder = fileNameData[3];
                WriteToLog(true, "original_or_reminder" + original_or_reminder, "", false, config);
                // Reminders are archived only when the bill is not a copy and its name carries BM1
                // or BM2. Example: status "2", copy absent, name with BM1 gives a copy to
                // PrintedBills\<field5>_<timestamp>.xml. The same bill without a BM marker is not
                // archived.
                if ((Convert.ToInt32(original_or_reminder) > 1) & (billCopy != "1"))
                {
                    if (billingMode != 0) 
                    {
                        WriteToLog(true, "here inside original_or_reminder" + original_or_reminder, "", false, config);
                        PrintedBillsFile.CopyTo(
                                    System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), true);
                        WriteToLog(true, "Copied to: " + System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), "", false, config);
                    }
                }
                else if (original_or_reminder == "1")
                {
                    // The original test is a string comparison, so "01" converts to 1, fails the
                    // >1 test and does not equal "1", which means it is never archived. An
                    // original is archived whatever its copy or billing mode.
                    WriteToLog(true, "here inside original_or_reminder" + original_or_reminder, "", false, config);
                        PrintedBillsFile.CopyTo(
                            System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), true);
                        WriteToLog(true, "Copied to: " + System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), "", false, config);
                }
            }
            WriteToLog(true, "DEBUG_NOT_CLOSING After PrintWhitePart()...", "", false, config);
        }

        /// <summary>
        /// Prints every bill in one go with the paper label "All", then renames and archives each
        /// file with the same rules as printWhitePart. Main uses it when a separate orange tray is
        /// configured. PrintBill acts on "All" for TG bills only in its multi-tray branch, which is
        /// reached when paperTray is not empty. With an empty tray value, only TP bills would print
        /// here.
        /// </summary>
        public static void printOrangeAndWhiteParts(string[] inputfile, String paperTray, String pathDirectory, String secondrandomNumber, ConfigSettings config) 
        {
            WriteToLog(true, "current function we are in: printOrangeAndWhiteParts", "", false, config);
            var bstrEAN = "";
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml");
            // Starting with the flag already true suppresses both paper prompts in PrintBill for
            // this pass.
            var alreadyShownThePopUp = true;
            foreach (var sFile in xmlFiles)
            {
                //Process all file names one at a time.
                inputfile = new[] { sFile.ToString() };
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);     
                var billingMode = getBillingMode(fileNameParsed);
                //Rename the file so no other process would catch it
                var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                var newFilename = System.IO.Path.Combine(tempDir, datetime + ".xml");
                WriteToLog(true, "printOrangeAndWhiteParts(sFile): " + sFile, "", false, config);
                WriteToLog(true, "printOrangeAndWhiteParts(newFilename): " + newFilename, "", false, config);
                var extractPath = tempDir + "\\" + System.IO.Path.GetFileName(inputfile[0]);
                var doc = new XmlDocument();
                doc.Load(extractPath);
                XmlElement payload = doc.DocumentElement["invoice:payload"];

                //Bill Status
                String billStorno = "";
                if (payload.Attributes["storno"] != null)
                {
                    billStorno = payload.GetAttribute("storno");
                }

                //Bill Copy
                String billCopy = "";
                if (payload.Attributes["copy"] != null)
                {
                    billCopy = payload.GetAttribute("copy");
                }

                // The tray value comes from Main, either the default bin or the RawKind string
                // from checkPrinterTray.
                PrintBill(sFile, "All", paperTray, ref bstrEAN, pathDirectory, secondrandomNumber, config, ref alreadyShownThePopUp, 0);
                
                //Rename the file so no other process would catch it
                System.IO.File.Move(sFile, newFilename);

                // The FileInfo targets the timestamp name that the move above gives the file,
                // inside the extract folder.
                var PrintedBillsFile = new FileInfo(tempDir + "\\" + datetime + ".xml");
                WriteToLog(true, "printOrangeAndWhiteParts(renamed): " + tempDir + datetime + ".xml.xml", "", false, config);

                string[] fileNameData = fileNameParsed.Split('_');
                WriteToLog(true, "fileNameData: " + fileNameData[0], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[1], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[2], "", false, config);
                WriteToLog(true, "fileNameData[original_or_reminder]: " + fileNameData[3], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[4], "", false, config);
                WriteToLog(true, "fileNameData: " + fileNameData[5], "", false, config);

                var original_or_reminder = fileNameData[3];
                WriteToLog(true, "original_or_reminder" + original_or_reminder, "", false, config);
                // The archiving rules match printWhitePart: originals with status exactly "1"
                // always, reminders only when not a copy and with a non-zero billing mode.
                if ((Convert.ToInt32(original_or_reminder) > 1) & (billCopy != "1"))
                {
                    if (billingMode != 0) 
                    {
                        WriteToLog(true, "here inside original_or_reminder" + original_or_reminder, "", false, config);
                        PrintedBillsFile.CopyTo(
                            System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), true);
                        WriteToLog(true, "Copied to: " + System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), "", false, config);
                    }
                } 
                else if (original_or_reminder == "1")
                {
                    WriteToLog(true, "here inside original_or_reminder" + original_or_reminder, "", false, config);
                        PrintedBillsFile.CopyTo(
                            System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), true);
                        WriteToLog(true, "Copied to: " + System.IO.Path.Combine((pathDirectory + "\\PrintedBills\\"), fileNameData[5] + "_" + datetime + ".xml"), "", false, config);
                    
                }
            }
        }

        /// <summary>
        /// Looks for names containing NEGATIVE, which is case-sensitive. It moves each such file to
        /// PrintedBills as &lt;field7&gt;_&lt;timestamp&gt;.xml and deletes the extract folder. A
        /// negative bill ends the batch: the folder goes with every other bill still in it, and
        /// Main then prints nothing.
        /// </summary>
        public static bool checkForNegativeBill(string[] inputfile, String pathDirectory, String secondrandomNumber, ConfigSettings config)
        {
            WriteToLog(true, "Currently inside checkForNegativeBill.", "", false, config);
            bool negativeBillExist = false;
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            string[] xmlFiles = Directory.GetFiles(@tempDir, "*.xml");
            foreach (var sFile in xmlFiles)
            {
                inputfile = new[] { sFile.ToString() };
                String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
                WriteToLog(true, "inputfile: " + inputfile[0], "", false, config);
                WriteToLog(true, "Path.GetFileName(inputfile(0): " + System.IO.Path.GetFileName(inputfile[0]), "", false, config);
                string[] fileNameData = fileNameParsed.Split('_');
                
                var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // The folder is removed at the first match. Later entries in the captured list no
                // longer exist, so their moves and deletes fail and are only logged, and the
                // result stays true.
                if (fileNameParsed.Contains("NEGATIVE"))
                {
                    try
                    {
                        //unlike extract, no need to check if file already exists coz there will always be a unique timestamp added
                        File.Move(inputfile[0], pathDirectory + "\\PrintedBills\\" + fileNameData[7] + "_" + datetime + ".xml");
                        WriteToLog(true, "File Moved Successfully!" + inputfile[0], "", false, config);
                    }
                    catch (Exception excep)
                    {
                        WriteToLog(true, "ERROR: File Moved Unsuccessfully!" + inputfile[0] + excep.ToString(), "", false, config);
                    }

                    try
                    {
                        // The deletion obeys permanentDeleteOrRecycleBin's rules, so with logging
                        // settings enabled the folder goes to the recycle bin.
                        permanentDeleteOrRecycleBin(true, tempDir, config);
                        WriteToLog(true, "TestExtractFolder dir deleted Successfully!", "", false, config);
                    }
                    catch (Exception excep)
                    {
                        WriteToLog(true, "ERROR: Delete Unsuccessfully!" + tempDir + excep.ToString(), "", false, config);
                    }
                    // Set after both try blocks, so the result is true even when the move and the
                    // delete both failed.
                    negativeBillExist = true;
                }
            }
            return negativeBillExist;
        }

        /// <summary>
        /// Only logs whether at least one of two templates exists in the SUMEX directory. Either
        /// file is enough to log success.
        /// </summary>
        public static bool checkSumexModuleIfInstalled (ConfigSettings config)
        {
            string vpdDetail = config.SUMEX_DirSettings + "\\XmlManagers\\generalInvoiceRequestManager\\generalinvoicerequest450_gr_detail_dt.vpd";
            string vpdSummary = config.SUMEX_DirSettings + "\\XmlManagers\\generalInvoiceRequestManager\\GeneralInvoiceRequest450_R_Summary_dt.vpd";
            //Check if existing
            if (File.Exists(vpdDetail) | File.Exists(vpdSummary))
            {
                WriteToLog(true, "Sumex .vpd file is Existing in the environment", "", false, config);
            }
            else
            {
                WriteToLog(false, "Sumex .vpd file is NOT yet Existing in the environment", "", false, config);
            }
            // The result is true in both cases, so callers cannot tell from it whether the files
            // exist.
            return true;
        }
        
        /// <summary>
        /// Shows the localized could-not-print warning, then deletes the Z file.
        /// MessageBoxOptions.ServiceNotification shows the box on the active desktop. deleteZFile
        /// retries without limit, so this returns only after that delete succeeds.
        /// </summary>
        public static void ErrorMessageForSupressingError(ConfigSettings config) {
             DialogResult result = MessageBox.Show(TranslatedString(config.LanguageSettings, "WARNING: Sorry, at the moment I cannot print this invoice (or these invoices) or display it on the screen. Please try again.", "WARNUNG: Entschuldigung, ich kann im Moment diese Rechnung (oder diese Rechnungen) nicht drucken respektive auf dem Bildschirm anzeigen. Bitte versuchen Sie es nochmals.", "AVERTISSEMENT: Désolé, pour le moment je ne peux pas imprimer cette facture (ou ces factures) ou l'afficher à l'écran. Veuillez réessayer.", "ATTENZIONE: Mi dispiace, al momento non posso stampare questa fattura (o queste fatture) o visualizzarla sullo schermo. Per favore, riprovaci di nuovo.", "ПРЕДУПРЕЖДЕНИЕ: К сожалению, в данный момент я не могу распечатать этот счет (или эти счета) или отобразить его на экране. Пожалуйста, попробуйте еще раз."), " ",
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
            // Runs after the user closes the box, because MessageBox.Show blocks until then.
            deleteZFile(config);
        }

        /// <summary>
        /// Derives the billing mode from markers in the file name: BM2 gives 2, BM1 gives 1 and
        /// anything else gives 0.
        /// </summary>
        public static int getBillingMode(string xmlFileName) {
            int billingMode = 0;
            // BM2 is tested first, so a name holding both markers gives 2. The test is a substring
            // match, so "BM12" counts as BM1. The markers are case-sensitive.
            if (xmlFileName.Contains("BM2")) {
                billingMode = 2;
            }
            else if (xmlFileName.Contains("BM1"))
            {
                billingMode = 1;
            }
            else {
                billingMode = 0;
            }
            return billingMode;
        }

        /// <summary>
        /// True only when the name contains the case-sensitive marker EIOK.
        /// </summary>
        public static bool isEmailAndInsuranceGiven(string xmlFileName)
        {
            bool emailAndInsuranceGiven = false;
            if (xmlFileName.Contains("EIOK")) {
                emailAndInsuranceGiven = true;
            }
            return emailAndInsuranceGiven;
        }

        /// <summary>
        /// Decides whether a bill is printed locally. The result is true when billStatus is 0, or
        /// when the bill is a copy that is not cancelled. Otherwise the billing mode decides: 0
        /// prints; 1 prints for TG bills, or when print_at_intermediate is present and "0"; 2 does
        /// not print. Any other mode keeps the default true. Examples: status 1, BM2 gives false;
        /// status 2, BM1, TP, print_at_intermediate="1" gives false; status 2, BM1, TG gives true.
        /// </summary>
        public static bool printViaLocalPrinter(string xmlFullPath, bool isOriginalPrint, int billStatus, int billMode, String tier, bool emailandEANProvided, YesNoType printCopyToGuarantor) {

            bool printLocalPrinter = true;
            
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFullPath);

            // The root must have both invoice:processing and invoice:payload children, or the
            // attribute reads throw.
            XmlElement rootRootElement = doc.DocumentElement;
            XmlElement invoiceProcessing = rootRootElement["invoice:processing"];
            bool print_at_intermediate_found = false;
            String print_at_intermediate = "1";
            // A missing print_at_intermediate counts as not found, so for a mode-1 TP bill local
            // printing is then turned off.
            if (invoiceProcessing.Attributes["print_at_intermediate"] != null)
            {
                print_at_intermediate = invoiceProcessing.GetAttribute("print_at_intermediate");
                print_at_intermediate_found = true;
            }

            //Bill Copy
            String billCopy = "";
            XmlElement payload = doc.DocumentElement["invoice:payload"];
            if (payload.Attributes["copy"] != null)
            {
                billCopy = payload.GetAttribute("copy");
            }

            //Bill Status
            String billStorno = "";
            if (payload.Attributes["storno"] != null)
            {
                billStorno = payload.GetAttribute("storno");
            }

            // A copy prints locally unless storno is exactly "1". A bill with storno "1" and copy
            // "1" falls through to the billing-mode switch.
            if ((billStatus == 0) || (billCopy == "1" && billStorno != "1"))
            {
                printLocalPrinter = true;
            }
            else {
                // billMode comes from getBillingMode, so in practice it is 0, 1 or 2.
                switch (billMode) {
                    case 0:
                        printLocalPrinter = true;
                        break;
                    case 1: //Email
                        // tier is PrintBill's printTier, which is "TG" or "TP".
                        if (tier == "TG")
                        {
                            printLocalPrinter = true;
                        }
                        else if ((print_at_intermediate_found == true) && (print_at_intermediate == "0"))
                        {
                            printLocalPrinter = true;
                        }
                        else
                        {
                            printLocalPrinter = false;
                        }
                        break;
                    // Mode 2 turns local printing off for every status except 0 and for
                    // non-cancelled copies.
                    case 2: //Paper
                        printLocalPrinter = false;
                        break;

                }    
            }
            return printLocalPrinter;
        }


        /// <summary>
        /// Prints one bill file. It creates a fresh manager, loads the XML into it and reads the
        /// name fields, then copies the slip data across as QR or classic. printViaLocalPrinter
        /// decides whether anything prints locally. An empty printerTray selects the single-bin
        /// flow, where CurrentPaperToPrint chooses the part and paper prompts may appear. Any other
        /// value selects the multi-tray flow, where TG bills print both parts in one call. TP bills
        /// in either flow print the detail part and then try a patient copy.
        /// </summary>
        public static void PrintBill(string filetobePrinted, string CurrentPaperToPrint, String printerTray, ref String bstrEAN, String pathDirectory, String secondrandomNumber, ConfigSettings config, ref bool alreadyShownThePopUp, int totalTGBills)
        {
            WriteToLog(true, "DEBUG_NOT_CLOSING Entering PrintBill()...", "", false, config);
            WriteToLog(true, "Entering PrintBill", "", false, config);

            GeneralInvoiceRequestManager GeneralInvoiceRequestManager = new GeneralInvoiceRequestManager();
            GeneralInvoiceRequest GeneralInvoiceRequest;
            GeneralInvoiceResult GeneralInvoiceResult;
            // This is the manager's own request object, taken before LoadXML. Slip data and the
            // patient copy's request settings are written to it, while processing settings go to
            // the request returned by LoadXML.
            GeneralInvoiceRequest generalInvoiceRequestEx = GeneralInvoiceRequestManager.GeneralInvoiceRequest;

            bool bStatus;

            string[] inputfile = new string[1];
            String outputFile = "generalInvoiceRequest_450.xsd";
            inputfile = new[] { filetobePrinted.ToString() };
            String fileNameParsed = System.IO.Path.GetFileNameWithoutExtension(inputfile[0]);
            // The name needs at least seven underscore fields, because fields 3, 4 and 6 are read
            // without checks. A shorter name throws, and the global handler in Main catches it.
            string[] fileNameData = fileNameParsed.Split('_');
            String getTCCodeFromFileName = fileNameData[4];
            var tempDir = Application.StartupPath + "\\TestExtract___Temp" + secondrandomNumber;
            var extractPath = tempDir + "\\" + System.IO.Path.GetFileName(inputfile[0]);


            // Field 6 is the QR marker, and only "Q" selects QR slips.
            string QRCode_or_orange_print = fileNameData[6];

            bool isQRCode = checkForQRCodePrinting(fileNameData, QRCode_or_orange_print, config);

            // A preview is assumed when the folder has no XML file, because
            // checkBillForPrintPreview leaves the value unchanged then.
            var PrintPreview = YesNoType.enYes;
            //Check if Print Preview
            checkBillForPrintPreview(inputfile, pathDirectory, secondrandomNumber, ref PrintPreview);

            // A non-numeric field 3 throws FormatException here, before anything is printed.
            int printReminderStatus = System.Convert.ToInt32(fileNameData[3]);

            string printTPBill = "";
            string printTGBill = "";

            // LoadXML fills both the request and the result objects from the bill file. Its return
            // value goes into bStatus, which is overwritten by later calls.
            WriteToLog(true, "LoadXML - getting the data from the inputted XML:", "", false, config);
            //We can either do the document generation based on parsed values 
            //or call the LoadXML method to generate the values based on an XML
            //Load the input file as the input to this program
            bStatus = GeneralInvoiceRequestManager.LoadXML(
                inputfile[0],
                out outputFile,
                out GeneralInvoiceRequest,
                out GeneralInvoiceResult);

            EsrType peEsrType = EsrType.en9to16or27;
            String pbstrParticipantNumber = "";
            String pbstrReferenceNumber = "";
            String pbstrBankAccount = "";
            Address pIAddress = null;
            Address ppICreditorAddress = null;
            int lPaymentPeriod = 0;

            SexType peSexType = SexType.enMale;
            System.DateTime pdBirthdate = System.DateTime.ParseExact("1980-01-01", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            String pbstrSSN = null;
            Address ppIAddress = null;
            int localExtractNumber = 0;

            YesNoType ePrintGuarantorCopy = YesNoType.enNo;
            YesNoType peQRPlaceForESRSlipPosition = YesNoType.enYes;
            string tiersgarant = "0";
            int largestExtractNumber = 0;
            YesNoType AddressRight = YesNoType.enYes;
            YesNoType SortTimeTariff = YesNoType.enYes;
            string PrintDeviceName = "";


            string tierTG = "TG";
            string tierTP = "TP";
            string printTier = "";

            //Tier ="Type of provider (TP or TG), or Type of bill (forfait, TARMED or subtarmed)"

            if (fileNameParsed.Contains("_tg_") | fileNameParsed.Contains("_TG_")) {
                // A TG name is one containing "_tg_" or "_TG_"; every other name is treated as TP.
                printTier = tierTG;
            }
            else{
                printTier = tierTP;
            }

            //Combination of settings to decide further bill actions
            if (printTier == tierTP)
            {
                WriteToLog(true, "TP BILL", "", false, config);
                // "detail()" and "summary()" are the part names passed as the first argument to
                // Print. For a TP bill printTGBill stays empty, but only TG branches use it.
                printTPBill = "detail()";
            }

            //Combination of settings to decide further bill actions
            if (printTier == tierTG)
            {
                WriteToLog(true, "TG BILL", "", false, config);

                WriteToLog(true, "white paper about to process", "", false, config);
                printTPBill = "detail()";

                WriteToLog(true, "Orange paper about to process", "", false, config);
                // TG bills need both parts: the summary for the orange slip paper and the detail
                // for white paper.
                printTGBill = "summary()";
            }

            
            // The slip data read from the loaded result is used to set up the manager's request
            // before any print. The address arguments are swapped here, and the call below swaps
            // them back.
            getEsrOrEsrQR(isQRCode, ref GeneralInvoiceResult, ref peEsrType, ref pbstrParticipantNumber, ref pbstrReferenceNumber, ref pbstrBankAccount, ref ppICreditorAddress, ref pIAddress, ref lPaymentPeriod);
            WriteToLog(true, "lPaymentPeriod before setESR:" + lPaymentPeriod, "", false, config);

            QrCodeOrOrangeForm(isQRCode, ref generalInvoiceRequestEx, ref bStatus, pbstrParticipantNumber, pbstrReferenceNumber, pbstrBankAccount, ppICreditorAddress, pIAddress, lPaymentPeriod);
            
            WriteToLog(true, "generalInvoiceResult.GetBiller:" + bstrEAN, "", false, config);
            WriteToLog(true, "pbstrParticipantNumber:" + pbstrParticipantNumber, "", false, config);
            WriteToLog(true, "pbstrReferenceNumber:" + pbstrReferenceNumber, "", false, config);
            WriteToLog(true, "pbstrBankAccount:" + pbstrBankAccount, "", false, config);
            WriteToLog(true, "lPaymentPeriod after setESR:" + lPaymentPeriod, "", false, config);
            WriteToLog(true, "generalInvoiceResult.GetBiller:" + bstrEAN, "", false, config);
            WriteToLog(true, "generalInvoiceResult.GetBiller after:" + bstrEAN, "", false, config);

            // The second value read here, peQRPlaceForESRSlipPosition, is what gets passed on to
            // printViaLocalPrinter and to the patient copy.
            bStatus = (GeneralInvoiceResult.GetProcessing(
                out ePrintGuarantorCopy,
                out peQRPlaceForESRSlipPosition,
                out tiersgarant));

            // Only status 1 counts as an original. Any other number, including 0, is treated as
            // not original.
            bool isOriginalbill = true;
            if (printReminderStatus == 1)
            {
                isOriginalbill = true;
            }
            else {
                isOriginalbill = false;
            }
            int billMode = getBillingMode(fileNameParsed);
            bool emailplusEAN = isEmailAndInsuranceGiven(fileNameParsed);

            // The decision reads the bill file at its extract-folder path, which is still its
            // original name at this point, because the callers rename it only after PrintBill
            // returns.
            bool printLocalPrinter = printViaLocalPrinter(extractPath, isOriginalbill, printReminderStatus, billMode, printTier, emailplusEAN, peQRPlaceForESRSlipPosition); 

            // An empty tray value means one bin for both papers, so each part is printed in its
            // own pass over the folder with paper-change prompts between them.
            if (printerTray == "")
            {
                //There is no designated paper tray! We are using mixed styles for printing
                if (printTier == tierTG)
                {
                    // With "All" neither this test nor the White test below matches, so a TG bill
                    // prints nothing in this branch.
                    if (CurrentPaperToPrint == "Orange")
                    {
                        WriteToLog(true, " TG: CurrentPaperToPrint = Orange", "", false, config);
                        if (printLocalPrinter == true)
                        {
                            // The check sits inside printLocalPrinter, so TG bills that are not
                            // printed locally neither show nor use up the prompt.
                            if (alreadyShownThePopUp == false) {
                                // The prompt only shows for real prints, and setting the flag inside
                                // this branch means a preview never suppresses a later prompt.
                                if (PrintPreview == YesNoType.enNo) {
                                    DialogResult result = MessageBox.Show(TranslatedString(config.LanguageSettings, "INFO: Please place the pre-perforated deposit slip paper for " + Convert.ToString(totalTGBills) + " invoices into the printer and press THEN the key <ENTER/OK>.", "HINWEIS: Bitte legen Sie das vorperforierte Einzahlungsscheinpapier für " + Convert.ToString(totalTGBills) + " Rechnungen in den Drucker und drücken Sie DANACH die Taste <ENTER/OK>.", "INFO: Veuillez placer le papier de bordereau de dépôt pré-perforé pour " + Convert.ToString(totalTGBills) + " factures dans l'imprimante et appuyez ensuite sur la touche <ENTER/OK>.", "INFO: Si prega di inserire la carta preforata per " + Convert.ToString(totalTGBills) + " fatture e premere il tasto <ENTER/OK>.", "ИНФО: Пожалуйста, поместите предварительно перфорированную бумагу для " + Convert.ToString(totalTGBills) + " счетов в принтер и нажмите клавишу <ENTER/OK>."), " ",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                                alreadyShownThePopUp = true;
                                }
                            }
                            
                            // The orange pass prints only the summary part of a TG bill. Its
                            // detail part is left for the white pass.
                            bStatus = GeneralInvoiceRequestManager.Print(
                                printTGBill,
                                localExtractNumber,
                                PrintPreview,
                                AddressRight,
                                SortTimeTariff,
                                PrintDeviceName,
                                largestExtractNumber,
                                out GeneralInvoiceResult);
                        }
                    }
                    // In the white pass a TG bill gets SetProcessing with both flags enNo before
                    // its detail print. This is applied even when the bill is not printed locally.
                    if (CurrentPaperToPrint == "White")
                    {
                        WriteToLog(true, " TG: CurrentPaperToPrint = White", "", false, config);
                        // The TC code comes from file name field 4.
                        bStatus = (GeneralInvoiceRequest.SetProcessing(
                                    YesNoType.enNo,
                                    YesNoType.enNo,
                                    getTCCodeFromFileName));
                        //If not a print preview, display the message to tell user to switch to the white paper.
                        if (printLocalPrinter == true)
                        {
                            // This is the same once-per-pass flag that the orange prompt uses,
                            // reset to false by printWhitePart when its pass starts.
                            if (alreadyShownThePopUp == false) {
                                if (PrintPreview == YesNoType.enNo) {
                                    DialogResult result = MessageBox.Show(TranslatedString(config.LanguageSettings, "INFO: The deposit slips are now all printed, please switch back to the white normal paper, for the recovery slips and TP invoices, and THEN press the <ENTER/OK> key.", "HINWEIS: Die Einzahlungsscheine sind nun alle gedruckt, bitte wechselt Sie wieder zum weissen normalen Papier zurück, für die Rückforderungsbelege und TP-Rechnungen, und drücken Sie DANACH die Taste <ENTER/OK>.", "INFO: Les bulletins de versement sont maintenant tous imprimés, veuillez revenir au papier blanc normal, pour les justificatifs de demande de remboursement et les factures TP, et appuyez ensuite sur la touche <ENTER/OK>.", "INFO: I bollettini di pagamento sono ora tutti stampati, si prega di tornare alla carta comune bianca per i bollettini di recupero e le fatture TP, e poi premere il tasto <ENTER/OK>.", "ИНФО: Теперь все платежные чеки напечатаны, пожалуйста, переключитесь обратно на белую обычную бумагу для чеков восстановления и счетов-фактур TP, а затем нажмите клавишу <ENTER/OK>.."), " ",
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                            MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                                    alreadyShownThePopUp = true;
                                }
                            }
                            // The detail part printed here comes after the summary from the orange
                            // pass has been printed.
                            bStatus = GeneralInvoiceRequestManager.Print(
                                printTPBill,
                                localExtractNumber,
                                PrintPreview,
                                AddressRight,
                                SortTimeTariff,
                                PrintDeviceName,
                                largestExtractNumber,
                                out GeneralInvoiceResult);
                        }
                    }
                }
                else
                {
                    // A TP bill prints the same way in every pass, so in the one-bin flow with TG
                    // bills it is handled only by printWhitePart, because printOrangePart passes
                    // only TG files to PrintBill.
                    WriteToLog(true, " TP to print here", "", false, config);
                    if (printLocalPrinter == true)
                    {
                        bStatus = GeneralInvoiceRequestManager.Print(
                            printTPBill,
                            localExtractNumber,
                            PrintPreview,
                            AddressRight,
                            SortTimeTariff,
                            PrintDeviceName,
                            largestExtractNumber,
                            out GeneralInvoiceResult);
                    }
                    // Reads processing values from the result of the print above, or from the
                    // loaded result when nothing was printed.
                    bStatus = (GeneralInvoiceResult.GetProcessing(
                    out ePrintGuarantorCopy,
                    out peQRPlaceForESRSlipPosition,
                    out tiersgarant));

                    WriteToLog(true, " TP to print a patient copy here", "", false, config);

                    //We need to give small delay after the print
                    //so that the first print will be captured.
                    System.Threading.Thread.Sleep(77);

                    // The patient copy is tried after every TP bill in this flow. Its own
                    // conditions decide whether it prints, and the sleep before it keeps the two
                    // print jobs apart in time.
                    printAPatientCopyForTPBill(ref GeneralInvoiceRequestManager, ref generalInvoiceRequestEx, ref GeneralInvoiceRequest, ref GeneralInvoiceResult,
                           isQRCode, PrintPreview, printReminderStatus, peQRPlaceForESRSlipPosition,
                           ref bStatus, peSexType, pdBirthdate, pbstrSSN, ppIAddress, getTCCodeFromFileName, printTPBill, localExtractNumber,
                           AddressRight, SortTimeTariff, PrintDeviceName, largestExtractNumber, config, printLocalPrinter, extractPath);
                    
                }
            }
            else
            {
                //For printing using multiple paper trays
                WriteToLog(true, " For multiple paper tray", "", false, config);
                // Multi-tray flow: a TG bill prints both its summary and its detail in the same
                // call, whatever CurrentPaperToPrint holds, and no paper prompts are shown.
                if (printTier == tierTG)
                {
                    WriteToLog(true, " For multiple paper tray TG Orange part using bin:" + printerTray, "", false, config);
                    WriteToLog(true, " For multiple paper tray TG Orange part using printer:" + PrinterSettings.PrinterName, "", false, config);

                    WriteToLog(true, " using the orange paper tray", "", false, config);
                    // In a preview the summary part is skipped, so a preview of a TG bill shows
                    // only the detail part.
                    if (PrintPreview == YesNoType.enNo)
                    {
                        if (printLocalPrinter == true)
                        {
                            bStatus = GeneralInvoiceRequestManager.Print(
                                printTGBill,
                                localExtractNumber,
                                PrintPreview,
                                AddressRight,
                                SortTimeTariff,
                                PrintDeviceName,
                                largestExtractNumber,
                                out GeneralInvoiceResult);
                        }
                    }

                    WriteToLog(true, " For multiple paper tray TG White part using bin:" + printerTray, "", false, config);
                    WriteToLog(true, " For multiple paper tray TG White part using printer:" + PrinterSettings.PrinterName, "", false, config);
                    // Re-reads the slip data from the result of the summary print, or from the
                    // loaded result in a preview, and logs its type. The request is not updated
                    // from these values before the detail print.
                    getEsrOrEsrQR(isQRCode, ref GeneralInvoiceResult, ref peEsrType, ref pbstrParticipantNumber, ref pbstrReferenceNumber, ref pbstrBankAccount, ref ppICreditorAddress, ref pIAddress, ref lPaymentPeriod);
                    WriteToLog(true, " peEsrType::" + peEsrType, "", false, config);

                    if (printLocalPrinter == true)
                    {
                        bStatus = GeneralInvoiceRequestManager.Print(
                            printTPBill,
                            localExtractNumber,
                            PrintPreview,
                            AddressRight,
                            SortTimeTariff,
                            PrintDeviceName,
                            largestExtractNumber,
                            out GeneralInvoiceResult);
                    }
                }
                else
                {
                    // TP bills in the multi-tray flow follow the same steps as in the single-bin
                    // flow, including the patient copy.
                    WriteToLog(true, " For multiple paper tray TP", "", false, config);
                    if (printLocalPrinter == true)
                    {
                        bStatus = GeneralInvoiceRequestManager.Print(
                            printTPBill,
                            localExtractNumber,
                            PrintPreview,
                            AddressRight,
                            SortTimeTariff,
                            PrintDeviceName,
                            largestExtractNumber,
                            out GeneralInvoiceResult);
                    }

                    // As in the single-bin flow, these values come from the latest print's result.
                    bStatus = (GeneralInvoiceResult.GetProcessing(
                    out ePrintGuarantorCopy,
                    out peQRPlaceForESRSlipPosition,
                    out tiersgarant));

                    WriteToLog(true, " TP to print a patient copy here", "", false, config);

                    //We need to give small delay after the print
                    //so that the first print will be captured.
                    System.Threading.Thread.Sleep(77);

                    // Same arguments as the single-bin call. printTPBill serves as the template
                    // name for the copy's print.
                    printAPatientCopyForTPBill(ref GeneralInvoiceRequestManager, ref generalInvoiceRequestEx, ref GeneralInvoiceRequest, ref GeneralInvoiceResult,
                            isQRCode, PrintPreview, printReminderStatus, peQRPlaceForESRSlipPosition,
                            ref bStatus, peSexType, pdBirthdate, pbstrSSN, ppIAddress, getTCCodeFromFileName, printTPBill, localExtractNumber,
                            AddressRight, SortTimeTariff, PrintDeviceName, largestExtractNumber, config, printLocalPrinter, extractPath);
                    
                }
            }

            // Drops this bill's manager, request and result references. The next PrintBill call
            // creates a new manager.
            GeneralInvoiceRequest = null;
            GeneralInvoiceResult = null;
            GeneralInvoiceRequestManager = null;
            WriteToLog(true, "DEBUG_NOT_CLOSING END  PrintBill()...", "", false, config);
        }
            
        
        /// <summary>
        /// Arguments: extract folder prefix, extract folder suffix, the comma-separated settings,
        /// and "true"/"false" for the configured tray lookup. Fewer than four arguments or a
        /// non-boolean fourth throws before the handler below is installed.
        /// </summary>
        static void Main(String[] args)
        {

            // ------- Declare global variables -------
            string extractFolderPrefix = args[0];
            // The suffix names the extract folder TestExtract___Temp<suffix> in the startup
            // folder, which every pass reads.
            string secondrandomNumber = args[1];
            string configData = args[2];
            // Convert.ToBoolean accepts "true" or "false" in any case and throws on other text.
            Boolean respectConfigSettings = Convert.ToBoolean(args[3]);
            string prefixFile = extractFolderPrefix + secondrandomNumber;
            ConfigSettings config;
            // The settings string is parsed before the exception handler below is installed, so a
            // parsing failure here is not caught by it.
            config = new ConfigSettings(configData);
            var quitTranslated = TranslatedString(config.LanguageSettings, "INFO:  Please minimize this program (this black window), but do not close (quit) this program. Otherwise, your practice administration will also be limited: \n*You will not be able to open the patient files.\n*You would not be able to write a letter concerning a patient.\n*You would no longer be able to print a KG label.\n*You would no longer be able to print or display an invoice on the screen.\n- Do not pin this program to the taskbar. ", "HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster), aber schliessen (beenden) Sie dieses Programm nicht. Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:\n*Sie könnten die Patientendossiers nicht mehr öffnen.\n*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben.\n*Sie könnten keine KG-Etikette mehr drucken.\n*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen.\n- Heften Sie dieses Programm nicht an der Taskleiste an. ", "INFO : Veuillez minimiser ce programme (cette fenêtre noire), mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :\n*Vous ne pourrez plus ouvrir les dossiers des patients.\n*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient.\n*Vous ne pourrez plus imprimer d'étiquette KG.\n*Vous ne pourrez plus imprimer ou afficher une facture à l'écran.\n- N'épinglez pas ce programme à la barre des tâches. ", "INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:\n*Non sareste più in grado di aprire i file dei pazienti.\n*Non saresti in grado di scrivere una lettera riguardante un paziente.\n*Non sareste più in grado di stampare un'etichetta KG.\n*Non sarà più possibile stampare o visualizzare una fattura sullo schermo.\n- Non appuntate questo programma sulla barra delle applicazioni. ", "ИНФО: Пожалуйста, сверните эту программу (это черное окно), но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:\n*Вы больше не сможете открывать файлы пациентов.\n*Вы не сможете написать письмо, касающееся пациента.\n*Вы больше не сможете печатать этикетку KG.\n*Вы больше не сможете распечатать или отобразить счет-фактуру на экране.\n- Не закрепляйте эту программу на панели задач. ");
            Console.WriteLine(quitTranslated);
            WriteToLog(true, "DEBUG_NOT_CLOSING START BILL EXE...", "", false, config);

            // Any unhandled exception after this point is logged even with logging off, shown to
            // the user with the localized warning, followed by deletion of the Z file, and then
            // the process exits with code 0. That exit skips the rest of Main, including removal
            // of the extract folder.
            AppDomain.CurrentDomain.UnhandledException += (sender, arg) =>
            {
                WriteToLog(false, "Unhandled exception: " + arg.ExceptionObject, "", true, config);
                Console.WriteLine(arg.ExceptionObject);
                ErrorMessageForSupressingError(config);

                // Exit code 0 is used on the error path too, so the caller sees the same code as
                // for a normal run.
                Environment.Exit(0);
            };

            // The suffix passed as filename does not appear in the log line.
            WriteToLog(true, "STARTING LOCALXMLPRINT.EXE", secondrandomNumber, false, config);
            // A settings string shorter than three characters aborts before anything is printed or
            // cleaned up, leaving the Z file and extract folder in place.
            if (configData.Count() < 3)
            {
                WriteToLog(false, "There is a problem in the config.txt", "", false, config);
                return;
            }

            /* Check if PrintedBills exists in Service App folder
             *      if it does not exist, then attempt to create */
            if (!Directory.Exists(
                    System.IO.Path.Combine(
                        config.LANServerSettings + "\\PrintedBills"
                        )
                    )
                )
            {
                // PrintedBills is placed under LANServerSettings. Path.Combine with one argument
                // returns it unchanged.
                WriteToLog(true, "We are creating PrintedBills folder " +
                    System.IO.Path.Combine(
                        config.LANServerSettings + "\\PrintedBills"
                        ),
                    "", false, config);
                // A failure to create the folder is only logged. Later moves into it are caught
                // and logged, but the archive copies in the print passes are not caught and end in
                // the global handler.
                try
                {
                    Directory.CreateDirectory(
                            System.IO.Path.Combine(
                                config.LANServerSettings + "\\PrintedBills"
                                )
                            );
                }
                catch
                {
                    // Logged without alwaysLog, so this error is lost when logging is off.
                    WriteToLog(false, "Error: creating PrintedBills folder ", "", false, config);
                }
            }
            else
            {
                WriteToLog(true, "Already existing: Printed Bills folder in Lan-Server", "", false, config);
            }

            // A one-element array holding null. The helpers replace their own copy of it, so it
            // stays unchanged here.
            String[] inputfile = new string[1];
            YesNoType PrintPreview = YesNoType.enYes;
            // Whether the whole batch is a preview depends on the last XML name in sorted order.
            checkBillForPrintPreview(inputfile, config.LANServerSettings, secondrandomNumber, ref PrintPreview);

            // A preview prints every bill through the white pass alone. It skips the negative-bill
            // check and the orange pass, and the prompts inside PrintBill are suppressed by the
            // preview test.
            if (PrintPreview == YesNoType.enYes) {
                WriteToLog(true, "DEBUG_NOT_CLOSING Print Preview action is detected...", "", false, config);

                //For Print Preview
                WriteToLog(true, "DEBUG_NOT_CLOSING calling printWhitePart()...", "", false, config);
                // The tray value is PrinterSettings.PrinterTray. When it is empty, PrintBill uses
                // the single-bin flow, and when it is set, the multi-tray flow.
                printWhitePart(inputfile, PrinterSettings.PrinterTray, config.LANServerSettings, secondrandomNumber, config);
                WriteToLog(true, "DEBUG_NOT_CLOSING END of calling printWhitePart()...", "", false, config);
            }
            else {
                // A negative bill deletes the extract folder, so nothing is printed and control
                // goes straight to the cleanup at the end.
                bool negativeBillExist = checkForNegativeBill(inputfile, config.LANServerSettings, secondrandomNumber, config);
                if (negativeBillExist == false)
                {
                    // OrangePaperBinSettings picks the flow: empty means one bin with an orange
                    // pass then a white pass, "*" means the default bin in one pass, and any other
                    // value names the orange tray.
                    if (config.OrangePaperBinSettings == "")
                    {
                        WriteToLog(true, "One bin printer: Printing first all Orange and then all White...", "", false, config);
                        //After count TG_, then that will be the popup TG totals
                        int totalTGBills = countTGBills(inputfile, config.LANServerSettings, secondrandomNumber, config);
                        // The orange pass runs only when at least one TG bill exists, and its
                        // prompt quotes this count.
                        if (totalTGBills > 0)
                        {
                            // Both passes list the folder on their own. The orange pass leaves the
                            // files in place, so the white pass sees the same set.
                            printOrangePart(inputfile, totalTGBills, PrinterSettings.PrinterTray, config.LANServerSettings, secondrandomNumber, config);
                            printWhitePart(inputfile, PrinterSettings.PrinterTray, config.LANServerSettings, secondrandomNumber, config);
                        }
                        else
                        {
                            WriteToLog(true, "printing the TP BILL...", "", false, config);
                            // Without TG bills no slip paper is needed, so only the white pass
                            // runs and no orange prompt appears.
                            printWhitePart(inputfile, PrinterSettings.PrinterTray, config.LANServerSettings, secondrandomNumber, config);
                        }
                    }
                    else if (config.OrangePaperBinSettings == "*")
                    {
                        MessageBox.Show("You are here in the *");
                        // The default bin is passed as text. PrintBill takes its multi-tray branch
                        // whenever that text is not empty.
                        printOrangeAndWhiteParts(inputfile, PrinterSettings.DefaultPrinterBin.ToString(), config.LANServerSettings, secondrandomNumber, config);
                    }
                    else
                    {

                        if (respectConfigSettings == true)
                        {
                            // With getnames false, an unmatched tray name returns "notFound",
                            // which is not empty, so PrintBill still takes its multi-tray branch.
                            string TrayResult = checkPrinterTray(config.OrangePaperBinSettings, ref PrinterSettings.PaperBins, false, config);
                            printOrangeAndWhiteParts(inputfile, TrayResult, config.LANServerSettings, secondrandomNumber, config);

                        }
                        else
                        {
                            // Without respectConfigSettings, the configured tray name is ignored
                            // and the default bin is used as in the "*" case.
                            printOrangeAndWhiteParts(inputfile, PrinterSettings.DefaultPrinterBin.ToString(), config.LANServerSettings, secondrandomNumber, config);
                        }
                    }
                }

            }
            
            WriteToLog(true, "DEBUG_NOT_CLOSING Before deleting deleteZFile()...", "", false, config);
            // Reached after every flow above, including a negative batch. The early return for a
            // short settings string skips it.
            deleteZFile(config);
            WriteToLog(true, "DEBUG_NOT_CLOSING After deleting deleteZFile()...", "", false, config);
            // The folder removed here is the extract folder prefix plus the suffix, taken relative to
            // the current directory, while the passes read it from the startup folder.
            var tempFullDir = prefixFile;

            WriteToLog(true, "DEBUG_NOT_CLOSING before deleting extract folder...", "", false, config);
            // The existence check avoids an exception for a folder that is already gone, such as
            // after a negative batch removed it, when the two paths point to the same folder.
            if (Directory.Exists(tempFullDir))
            {
                // A failure here is not caught locally, so it reaches the global handler, which
                // shows the warning and exits with code 0.
                permanentDeleteOrRecycleBin(true, tempFullDir, config);
            }
            WriteToLog(true, "DEBUG_NOT_CLOSING after deleting extract folder...", "", false, config);

            WriteToLog(true, "DEBUG_NOT_CLOSING END LOCALXMLPRINT.EXE", "", false, config);
            WriteToLog(true, "END: LOCALXMLPRINT.EXE", "", false, config);
        }
                
    }
}
