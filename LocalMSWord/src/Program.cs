/*
 * Turns tab-separated job files into filled Word documents: each job names a .docx template on the
 * LAN share, and its rows supply the values for %Name% placeholders. Main builds ConfigSettings
 * from the command line and hands the job folder to readWebappFile. readWebappFile calls Print for
 * each file with the configured extension and then deletes that job file. Print validates the
 * rows, finds or renames the patient folder, unzips a copy of the template into a SYSTEM folder,
 * rewrites the document, header and footer XML, and rezips it under the next free number. It then
 * opens or prints the result. WriteToLog and permanentDeleteOrRecycleBin both read the same log
 * setting, and many failures end the whole process with Environment.Exit(0).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using Microsoft.VisualBasic.FileIO;
using SearchOption = System.IO.SearchOption;

namespace LocalMSWord
{
    /// <summary>
    /// Holds only static methods; nothing is kept in static fields, so every step receives the
    /// ConfigSettings instance as a parameter and reads its settings from there.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Appends one line to log.txt next to the executable, only when the log setting is "TRUE"
        /// or "2". A failed append is retried up to 10 times, 10 ms apart; each retry adds its
        /// attempt count to the line.
        /// </summary>
        public static void WriteToLog(bool type, string message, string filename, ConfigSettings config)
        {
            string typeMessage = "";
            string pathLog = "";

            pathLog = Path.Combine(Application.StartupPath, "log.txt");
            // Five fractional digits, so entries written within the same second still sort in the
            // order they were written.
            string logMessage = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
            // Callers pass false for failures and errors, which get the ">>>" marker, and true for
            // ordinary trace lines, which get ">--".
            if (type)
            {
                typeMessage = ">--";
            }
            else
            {
                typeMessage = ">>>";
            }
            if (filename == "")
            {
                filename = "     ";
            }
            // The comparison ignores case, so "true", "TRUE" and "2" enable logging; any other
            // value, including an empty one, makes the whole method a no-op.
            if ((config.LogFileSettings.ToUpper() == "TRUE") || (config.LogFileSettings.ToUpper() == "2"))
            {
                if (!File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                {
                    File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                }

                bool writtenSucceeded = false;
                int counter = 0;
                // The text is fixed before the retry loop, so every attempt carries the timestamp
                // of the first try; only the retry suffix changes.
                string keepValueOfMessage = logMessage + " WORD V080       " + typeMessage + message;
                string retryMessage = "";
                do
                {
                    try
                    {
                        // Each entry is written with a leading CRLF rather than a trailing one, so
                        // the file starts with an empty line and the last entry has no line break
                        // after it.
                        File.AppendAllText(pathLog, "\r\n" + keepValueOfMessage + retryMessage);
                        writtenSucceeded = true;
                    }
                    catch
                    {
                        // Gives up after 10 tries, 10 ms apart, so a log file that stays locked or
                        // unwritable does not hang the program.
                        if (counter < 10)
                        {
                            counter++;
                            retryMessage = " (retrying to log #" + counter + ")";
                            Thread.Sleep(10);
                        }
                        else
                        {
                            // Setting the flag here only ends the loop: the entry is dropped and
                            // no exception reaches the caller.
                            writtenSucceeded = true;
                        }
                    }

                } while (!writtenSucceeded);

            }
        }

        /// <summary>
        /// The keys are exact and case-sensitive, so Language must be one of "DE", "FR", "IT", "EN"
        /// or "RU"; any other code, including lower case, makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static string TranslatedString(string Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> translations = new Dictionary<string, string>();
            translations["DE"] = DE;
            translations["FR"] = FR;
            translations["IT"] = IT;
            translations["EN"] = EN;
            translations["RU"] = RU;
            return translations[Language];
        }

        /// <summary>
        /// Empties a folder and then removes it, going through permanentDeleteOrRecycleBin so that
        /// the log setting decides between recycle bin and permanent deletion; a folder that does
        /// not exist is only logged.
        /// </summary>
        public static void DeleteExtractFolder(string ExtractPath, ConfigSettings config)
        {
            WriteToLog(true, "DeleteExtractFolder(): Trying to Delete ExtractPath: " + ExtractPath, "", config);
            if (Directory.Exists(ExtractPath))
            {
                WriteToLog(true, "DeleteExtractFolder():START OF FUNCTION", "", config);
                WriteToLog(true, "DeleteExtractFolder(): Trying to Delete Director: " + ExtractPath, "", config);
                DirectoryInfo directory = new DirectoryInfo(ExtractPath);
                WriteToLog(true, "DeleteExtractFolder(): First foreach: " + ExtractPath, "", config);
                // Files at the top level go first, one by one, because permanentDeleteOrRecycleBin
                // handles files and directories through different calls.
                foreach (FileInfo file in directory.GetFiles()) permanentDeleteOrRecycleBin(false, file.FullName, config);
                WriteToLog(true, "DeleteExtractFolder(): 2nd foreach: " + ExtractPath, "", config);
                // Each subdirectory is removed with its whole content in one call, so deeper
                // levels need no loop here.
                foreach (DirectoryInfo subDirectory in directory.GetDirectories()) permanentDeleteOrRecycleBin(true, subDirectory.FullName, config);
                // By now the folder is empty, so removing the folder itself cannot fail because of
                // content left inside it.
                permanentDeleteOrRecycleBin(true, ExtractPath, config);
            }
            WriteToLog(true, "DeleteExtractFolder(): END of FUNCTION ", "", config);
        }
        /// <summary>
        /// Replaces every exact %Name% match of rgx with the value of the first csvArray row whose
        /// column 0 equals Name. For example, the match "%Title%" with the row {"Title", "Dr."}
        /// turns each "%Title%" in the text into "Dr.". Precondition: every name rgx can match must
        /// appear in column 0, since the inner scan walks the list until it finds it; Print builds
        /// rgx and csvArray from the same rows.
        /// </summary>
        public static string checkMatchedPlaceHolder(Regex rgx, string stringText, string placeholderTitle, List<string[]> csvArray)
        {
            // The matches are taken from the string as it was on entry; reassigning stringText
            // below does not change which matches are visited.
            foreach (System.Text.RegularExpressions.Match match in rgx.Matches(stringText))
            {

                string tempString = match.Value.TrimStart('%');
                // TrimStart and TrimEnd remove every leading and trailing percent sign, so the
                // name is the text between the tags.
                placeholderTitle = tempString.TrimEnd('%');
                var theLoop = true;
                int csvArrayIndex = 0;
                while (theLoop)
                {

                    if (csvArray[csvArrayIndex][0] == (placeholderTitle))
                    {
                        // String.Replace swaps every occurrence, so a later match with the same
                        // text finds nothing left to replace.
                        stringText = stringText.Replace(match.Value, csvArray[csvArrayIndex][1]);
                        theLoop = false;
                    }
                    csvArrayIndex++;
                }
            }
            return stringText;
        }

        /// <summary>
        /// Builds one line per installed printer with the name in double quotes; two printers A and
        /// B give "\"A\"" and "\"B\"" joined by Environment.NewLine.
        /// </summary>
        public static string getInstalledPrinters()
        {
            var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
            var quotedInstalledPrinters = installedPrinters.Select(name => "\"" + name + "\"").ToArray();
            var result = string.Join(Environment.NewLine, quotedInstalledPrinters);
            return result;
        }

        /// <summary>
        /// Handles one job file from reading to output. Row layout by column 1: row 0 the template
        /// name, row 1 "Edit" or "Print", row 2 StoreDocument "TRUE" or "FALSE", row 3 "A4" or
        /// "Label", row 4 the user ID. Row 5 must be named "FolderName" and holds the patient
        /// folder name; it and all later rows are placeholder name and value pairs. Most validation
        /// failures end the process rather than returning, so readWebappFile only gets control back
        /// after a job that completed or failed on a locked template.
        /// </summary>
        public static void Print(string fileFromExtracted, string userID, string secondRandomNumber, ConfigSettings config)
        {
            // userID is empty when called from readWebappFile; it is replaced by the value read
            // from row 4 once the file is parsed.
            WriteToLog(true, "fileFromExtracted:" + fileFromExtracted + " - " + secondRandomNumber, userID, config);
            string PathTemplateToBeCopied = "";
            string SYSTEM_FOLDER_TEMP = "";
            string PatientsDirectoryPath = "";
            string pathTofilePatientLetter = "";
            string startTagOfWhatToBeRemoved = "%";
            string endTagOfWhatToBeRemoved = "%";
            string webappFileToBeProcessed = fileFromExtracted;
            // Matches either a run of characters without a percent sign or nothing at all; it
            // holds two capture groups, which fixes the group numbers in rgx2 below.
            string partTopreserve = @"(([^" + startTagOfWhatToBeRemoved + @"]+)|)";

            #region Enqueueing configuration information
            WriteToLog(true, "LAN_SERVER_PATH:" + config.LANServerSettings, userID, config);
            WriteToLog(true, "WEBAPP_FILE_TO_BE_PROCESSED:" + webappFileToBeProcessed, userID, config);
            #endregion Enqueueing configuration information
            try
            {
                #region Selection Logic of .txt File Path
                // A missing job file ends the whole process, not just this job, so later files in
                // the folder are left for a later run.
                if ((File.Exists(webappFileToBeProcessed)))
                {
                    pathTofilePatientLetter = webappFileToBeProcessed;
                }
                else
                {
                    WriteToLog(false, "The Directory does not have the filename" + webappFileToBeProcessed, userID, config);
                    Environment.Exit(0);
                }
                #endregion Selection Logic of .txt File Path

                //EXTRACT: Step 2 - Read Inside File Path  
                var plainContent = File.ReadAllLines(pathTofilePatientLetter);
                // Every line becomes an array of its tab-separated fields; a line without a tab
                // has a single field, and reading its column 1 throws IndexOutOfRangeException,
                // which the outer catch turns into cleanup and exit.
                var CommandToMSWord = plainContent.Select(line => line.Split('\t')).ToArray();

                #region Error Checking
                // Reading row 4 here means a job file with fewer than five rows, including an
                // empty one, throws at this point and ends through the outer catch.
                userID = CommandToMSWord[4][1];
                if (new FileInfo(pathTofilePatientLetter).Length == 0)
                {
                    WriteToLog(false, "The text file '" + webappFileToBeProcessed + "' is empty", userID, config);
                    Environment.Exit(0);
                }
                if (CommandToMSWord.Length < 2)
                {
                    WriteToLog(false, "Fehlende oder falsche Angabe beim Schreiben von Briefen oder Drucken von Etiketten, bitte Support anrufen (Stichwort: PrintXOREdit).", "", config);
                    Environment.Exit(0);
                }
                else if (CommandToMSWord[1][1] != "Edit" && CommandToMSWord[1][1] != "Print")
                {
                    WriteToLog(false, "Fehlende oder falsche Angabe beim Schreiben von Briefen oder Drucken von Etiketten, bitte Support anrufen (Stichwort: PrintXOREdit).", userID, config);
                    Environment.Exit(0);
                }
                if (CommandToMSWord.Length < 3)
                {
                    WriteToLog(false, "Fehlende oder falsche Angabe beim Schreiben von Briefen oder Drucken von Etiketten, bitte Support anrufen (Stichwort: StoreDocument).", userID, config);
                    Environment.Exit(0);
                }
                else if ((CommandToMSWord[2][1].ToUpper() != "TRUE" && CommandToMSWord[2][1].ToUpper() != "FALSE"))
                {
                    WriteToLog(false, "Fehlende oder falsche Angabe beim Schreiben von Briefen oder Drucken von Etiketten, bitte Support anrufen (Stichwort: StoreDocument).", userID, config);
                    Environment.Exit(0);
                }
                if (CommandToMSWord.Length < 4)
                {
                    WriteToLog(false, "Printer Selection was not supplied or has an incorrect value.", userID, config);
                    Environment.Exit(0);
                }
                else if ((CommandToMSWord[3][1] != "A4" && CommandToMSWord[3][1] != "Label"))
                {
                    WriteToLog(false, "Printer Selection was not supplied or has an incorrect value.", userID, config);
                    Environment.Exit(0);
                }
                if (CommandToMSWord.Length < 6)
                {
                    WriteToLog(false, "Patient's ID was not supplied.", userID, config);
                    Environment.Exit(0);
                }
                else if (CommandToMSWord[5][0] != "FolderName" || CommandToMSWord[4][1] == "")
                {
                    WriteToLog(false, "Patient's ID was not supplied.", userID, config);
                    Environment.Exit(0);
                }
                else
                {
                    var patientFolderNameFromTheZipFile = CommandToMSWord[5][1];
                    // PathInsideFolder throws UnauthorizedAccessException when the folder name
                    // leads out of the LAN folder, for example through "..\"; the outer catch then
                    // cleans up and exits.
                    var FullpathFirstPartPatientFolderAndNameFromTheZipFile = PathInsideFolder(config.LANServerSettings, Path.Combine(config.LANServerSettings, patientFolderNameFromTheZipFile));
                    // Remove(5) keeps the first five characters, so "12345_Name" gives the patient
                    // prefix "12345"; a folder name shorter than five characters throws
                    // ArgumentOutOfRangeException.
                    var remove5CharsOfTheZipfileFolderNameOnly = patientFolderNameFromTheZipFile.Remove(5);

                    // Lists the top-level LAN folders whose names start with the five-character
                    // prefix, oldest creation time first; that order decides which folder gets
                    // renamed below.
                    var byThePatientCreatedDateArrangement = Directory
                                .EnumerateDirectories(config.LANServerSettings, remove5CharsOfTheZipfileFolderNameOnly + '*')
                                .Select(d => new DirectoryInfo(d))
                                .OrderBy(d => d.CreationTime)
                                .Select(d => d.FullName)
                                .ToArray();
                    int countFolder = 0;
                    string PathOfSamePatientIDFolderName = "";

                    // Holds the expected patient folder with a trailing backslash, which later
                    // code relies on when it appends file names by plain concatenation.
                    PatientsDirectoryPath = PathInsideFolder(config.LANServerSettings, config.LANServerSettings + "\\" + CommandToMSWord[5][1] + "\\");
                    WriteToLog(true, "print(): PatientFolderNameFromTheZipFile: " + patientFolderNameFromTheZipFile, userID, config);
                    WriteToLog(true, "print(): PatientIDOnly: " + remove5CharsOfTheZipfileFolderNameOnly, userID, config);
                    WriteToLog(true, "print(): MainDir: " + byThePatientCreatedDateArrangement, userID, config);
                    WriteToLog(true, "print(): directory of the patient where the edited docx would be saved: " + PatientsDirectoryPath, userID, config);
                    // Each candidate is counted; a folder whose path differs from the expected one
                    // is moved onto the expected name only while that name does not exist yet.
                    // With several candidates, only the oldest differing one can be renamed,
                    // because after the first move the target exists.
                    foreach (var dir in byThePatientCreatedDateArrangement) // we have to look into the directories to find the folder we need.
                    {
                        WriteToLog(true, $"print(): inside foreach (string dir in MainDir): ", "", config);
                        WriteToLog(true, $"print(): Current DIR inside MainDIR: " + dir, "", config);
                        countFolder = countFolder + 1;
                        WriteToLog(true, $"print(): FolderwithsamePatientID: " + countFolder, "", config);
                        PathOfSamePatientIDFolderName = dir;
                        WriteToLog(true, "print(): PathOfSamePatientIDFolderName: " + PathOfSamePatientIDFolderName, userID, config);

                        WriteToLog(true, "print(): Fullpath___PatientFolderNameFromTheZipFile: " + FullpathFirstPartPatientFolderAndNameFromTheZipFile, userID, config);
                        WriteToLog(true, "print(): PatientFolderNameFromTheZipFile: " + patientFolderNameFromTheZipFile, userID, config);
                        // A plain, case-sensitive string comparison: a folder whose name differs
                        // only in letter case counts as a different folder.
                        if (dir != FullpathFirstPartPatientFolderAndNameFromTheZipFile) //if same name foler, no need to rename.
                        {
                            WriteToLog(true, "print(): DIR and : " + patientFolderNameFromTheZipFile, userID, config);
                            // PatientsDirectoryPath must keep its trailing backslash. "SYSTEM"
                            // plus the number and the letter file names are appended to it by
                            // plain concatenation.
                            PatientsDirectoryPath = config.LANServerSettings + "\\" + patientFolderNameFromTheZipFile + "\\";
                            if (!Directory.Exists(FullpathFirstPartPatientFolderAndNameFromTheZipFile))
                            {
                                try
                                {
                                    // Directory.Move renames the folder with its content; an
                                    // IOException is only logged and the job goes on with whatever
                                    // folders exist.
                                    Directory.Move(dir, FullpathFirstPartPatientFolderAndNameFromTheZipFile);
                                    WriteToLog(true, "print(): Moving.... DIR to Fullpath___PatientFolderNameFromTheZipFile", userID, config);
                                }
                                catch (IOException e)
                                {
                                    WriteToLog(false, "print(): ERROR Moving.... DIR to Fullpath___PatientFolderNameFromTheZipFile:" + FullpathFirstPartPatientFolderAndNameFromTheZipFile + e, "", config);

                                }
                            }
                        }
                    }


                    // With no candidate at all, the expected folder is created empty so the SYSTEM
                    // folder and the finished letter have a place to go.
                    if (countFolder >= 1)
                    {
                        WriteToLog(true, "print(): FolderwithsamePatientID: " + countFolder, userID, config);
                    }
                    else
                    {
                        if (!(Directory.Exists(FullpathFirstPartPatientFolderAndNameFromTheZipFile)))
                        {
                            WriteToLog(true, "print(): Create directory for: " + FullpathFirstPartPatientFolderAndNameFromTheZipFile, userID, config);
                            Directory.CreateDirectory(FullpathFirstPartPatientFolderAndNameFromTheZipFile);
                            WriteToLog(true, "print(): Done creating directory for: " + FullpathFirstPartPatientFolderAndNameFromTheZipFile, userID, config);
                        }
                        else
                        {
                            WriteToLog(true, "print(): directory is found for: " + FullpathFirstPartPatientFolderAndNameFromTheZipFile + ". SO no need to create.", userID, config);
                        }
                    }
                }
                // The template is looked up as row 0's value plus ".docx" directly in the LAN
                // folder, and the path must stay inside that folder.
                PathTemplateToBeCopied = PathInsideFolder(config.LANServerSettings, config.LANServerSettings + "\\" + CommandToMSWord[0][1] + ".docx");
                WriteToLog(true, "print(): LAN_ServerTEmplateToBeCopied: " + PathTemplateToBeCopied, userID, config);

                // The SYSTEM folder sits inside the patient folder and carries the run number; for
                // example the patient folder "S:\Letters\12345_Name\" and number "77" give
                // "S:\Letters\12345_Name\SYSTEM77".
                SYSTEM_FOLDER_TEMP = PatientsDirectoryPath + "SYSTEM" + secondRandomNumber;
                // The template copy gets a .zip name so ZipFile can open it; a .docx is a zip
                // package, so only the extension changes.
                string LocationOfTheZippedTemplateUsedByTheSpecificPatientBeforeRenamingFullyUnzipped =
                    PathInsideFolder(SYSTEM_FOLDER_TEMP, SYSTEM_FOLDER_TEMP + "\\" + CommandToMSWord[0][1] + ".zip");
                string LAN_ServerTemplateCopiedAsZip = LocationOfTheZippedTemplateUsedByTheSpecificPatientBeforeRenamingFullyUnzipped;
                WriteToLog(true, "print(): LAN_ServerTEmplateToBeCopied: " + PathTemplateToBeCopied, userID, config);
                WriteToLog(true, "print(): SYSTEM_FOLDER_TEMP: " + SYSTEM_FOLDER_TEMP, userID, config);
                WriteToLog(true, "print(): LAN_ServerTemplateCopied: " + LocationOfTheZippedTemplateUsedByTheSpecificPatientBeforeRenamingFullyUnzipped, userID, config);
                WriteToLog(true, "print(): LAN_ServerTemplateCopiedInsidePatientFolderAsZip: " + LAN_ServerTemplateCopiedAsZip, userID, config);

                //EXTRACT:Step 5 - Path of the inside txt files to be editted/changed into values
                string documentXML = SYSTEM_FOLDER_TEMP + @"\word\document.xml";
                string document2XmlHeader = SYSTEM_FOLDER_TEMP + @"\word\header1.xml";
                string document3XmlHeader = SYSTEM_FOLDER_TEMP + @"\word\header2.xml";
                string document4XmlHeader = SYSTEM_FOLDER_TEMP + @"\word\header3.xml";
                string document5XmlFooter = SYSTEM_FOLDER_TEMP + @"\word\footer1.xml";
                string document6XmlFooter = SYSTEM_FOLDER_TEMP + @"\word\footer2.xml";
                string document7XmlFooter = SYSTEM_FOLDER_TEMP + @"\word\footer3.xml";
                string documentXMLForImages = SYSTEM_FOLDER_TEMP + @"\word\media";
                string documentXMLForImageTextsFilePath = SYSTEM_FOLDER_TEMP + @"\word\_rels\document.xml.rels";

                // Stays null except for Print with Label, where it receives the quoted label
                // printer name.
                string Printername = null;
                if (CommandToMSWord[1][1] == "Print" && CommandToMSWord[3][1] == "Label")
                {
                    // When checkPrinterExists returns false, the process ends with no message box;
                    // only its log line shows why.
                    if (checkPrinterExists(config))
                    {
                        WriteToLog(true, "print(): This is for Print Label: ", userID, config);
                        // Ends the process with a translated message box when
                        // config.configSettings has fewer than two elements.
                        if (config.configSettings.Length < 2)
                        {
                            WriteToLog(false, "The Label Printer name inside the " + config.configFilename + " was not supplied. Sample: LabelPrinter\tBrother QL-570 EL.", userID, config);
                            WriteToLog(true, "ENDING: " + config.WEB_APP_NAMESettings + "_W.exe", "", config);
                            MessageBox.Show(TranslatedString(config.LanguageSettings, "ERROR:  The label printer is not set in the config.txt. This means that we cannot process and print labels.", "FEHLER: Der Etikettendrucker ist nicht in der config.txt eingestellt. Dies bedeutet, dass wir keine Etiketten verarbeiten und drucken können.", "ERREUR: L'imprimante d'étiquettes n'est pas définie dans le fichier config.txt. Cela signifie que nous ne pouvons pas traiter et imprimer des étiquettes.", "ERRORE: La stampante di etichette non è impostata in config.txt. Ciò significa che non è possibile elaborare e stampare le etichette..", "ОШИБКА: Принтер этикеток не определен в файле config.txt. Это означает, что мы не можем обрабатывать и печатать этикетки."));
                            Environment.Exit(0);
                        }
                        else if (config.LabelPrinterSettings == "")
                        {
                            WriteToLog(false, "The Label printer name inside the " + config.configFilename + " was not supplied. Sample: LabelPrinter\tBrother QL-570 EL.", userID, config);
                            WriteToLog(true, "ENDING: " + config.WEB_APP_NAMESettings + "_W.exe", "", config);
                            MessageBox.Show(TranslatedString(config.LanguageSettings, "ERROR:  The label printer is not set in the config.txt. This means that we cannot process and print labels.", "FEHLER: Der Etikettendrucker ist nicht in der config.txt eingestellt. Dies bedeutet, dass wir keine Etiketten verarbeiten und drucken können.", "ERREUR: L'imprimante d'étiquettes n'est pas définie dans le fichier config.txt. Cela signifie que nous ne pouvons pas traiter et imprimer des étiquettes.", "ERRORE: La stampante di etichette non è impostata in config.txt. Ciò significa che non è possibile elaborare e stampare le etichette..", "ОШИБКА: Принтер этикеток не определен в файле config.txt. Это означает, что мы не можем обрабатывать и печатать этикетки."));
                            Environment.Exit(0);
                        }
                        else
                        {
                            WriteToLog(true, "print():  PRINT AND LABEL: " + config.LabelPrinterSettings, userID, config);
                            // The quotes keep a printer name with spaces together as one argument
                            // to the PrintTo verb below.
                            Printername = "\"" + config.LabelPrinterSettings + "\"";
                        }
                    }
                    else
                    {
                        Environment.Exit(0);
                    }

                }
                #endregion Error Checking


                WriteToLog(true, "print(): check File LAN_ServerTEmplateToBeCopied Existing: " + PathTemplateToBeCopied, userID, config);
                // A missing template skips the whole processing block and falls through to the
                // else branch, which shows a translated message and exits.
                if (File.Exists(PathTemplateToBeCopied))
                {
                    WriteToLog(true, "print(): LAN_ServerTEmplateToBeCopied File Existing.", userID, config);
                    // The configured delay is repeated between file steps so that each file
                    // operation on the share has settled before the next one starts.
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    WriteToLog(true, "print(): deleting all files inside the extractPath if existing. else create the extractPath:", userID, config);
                    // An existing SYSTEM folder from an earlier run with the same number is
                    // emptied but kept; ZipFile.ExtractToDirectory throws when a file it is about
                    // to write already exists, so old content would break the extraction.
                    if (Directory.Exists(SYSTEM_FOLDER_TEMP))
                    {
                        WriteToLog(true, "print(): SYSTEM_FOLDER_TEMP is existing... we delete :::" + SYSTEM_FOLDER_TEMP, "", config);
                        DirectoryInfo SYSTEM_FOLDER_TEMPInfo = new DirectoryInfo(SYSTEM_FOLDER_TEMP);
                        foreach (FileInfo file in SYSTEM_FOLDER_TEMPInfo.GetFiles())
                        {
                            permanentDeleteOrRecycleBin(false, file.FullName, config);
                        }
                        foreach (DirectoryInfo subDirectory in SYSTEM_FOLDER_TEMPInfo.GetDirectories())
                        {
                            permanentDeleteOrRecycleBin(true, subDirectory.FullName, config);
                        }

                    }
                    else
                    {
                        WriteToLog(true, "print():  LAN_ServerTEmplateToBeCopied is not exisitng so we create.", "", config);
                        Directory.CreateDirectory(SYSTEM_FOLDER_TEMP);
                        WriteToLog(true, "print():  LAN_ServerTEmplateToBeCopied was created.", "", config);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);

                    try
                    {
                        WriteToLog(true, "print():  Trying to copy " + PathTemplateToBeCopied + " into " + LAN_ServerTemplateCopiedAsZip, userID, config);
                        // Overwrite is on, so a stale copy with the same name is replaced. A
                        // failure is logged and passed on to the outer catch, which tells a
                        // template locked by another user from other errors.
                        File.Copy(PathTemplateToBeCopied, LAN_ServerTemplateCopiedAsZip, true);
                        WriteToLog(true, "print(): DONE Trying to copy " + PathTemplateToBeCopied + " into " + LAN_ServerTemplateCopiedAsZip, userID, config);
                    }
                    catch (IOException e)
                    {
                        WriteToLog(false, "print():  FAILED Copying " + PathTemplateToBeCopied + " into " + LAN_ServerTemplateCopiedAsZip, userID, config);
                        WriteToLog(false, "print():  ERROR: " + e, userID, config);
                        // Rethrowing sends the error to the outer catch, which matches the
                        // locked-template message against PathTemplateToBeCopied.
                        throw;
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);



                    try
                    {
                        WriteToLog(true, "print():  extracting the zip (" + LAN_ServerTemplateCopiedAsZip + ") into " + SYSTEM_FOLDER_TEMP + " for us to open the xml files that needs editing", "", config);
                        // An IOException during extraction is only logged; the reads of
                        // document.xml and document.xml.rels below then decide whether the job can
                        // go on.
                        ZipFile.ExtractToDirectory(LAN_ServerTemplateCopiedAsZip, SYSTEM_FOLDER_TEMP);
                        WriteToLog(true, "print():  DONE extracting the zip (" + LAN_ServerTemplateCopiedAsZip + ") into " + SYSTEM_FOLDER_TEMP + " for us to open the xml files that needs editing", "", config);
                    }
                    catch (IOException e)
                    {
                        WriteToLog(false, "print():  FAILED extracting the zip (" + LAN_ServerTemplateCopiedAsZip + ") into " + SYSTEM_FOLDER_TEMP, "", config);
                        WriteToLog(false, "print():  ERROR: " + e, "", config);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);



                    // The zip copy sits inside the SYSTEM folder, so it would be packed into the
                    // finished letter when the folder is zipped again; deleting it here keeps the
                    // result to the extracted parts.
                    try // deleting bec this is a zipped file.
                    {
                        WriteToLog(true, "print(): Delete the " + LAN_ServerTemplateCopiedAsZip, userID, config);
                        permanentDeleteOrRecycleBin(false, LAN_ServerTemplateCopiedAsZip, config);
                        WriteToLog(true, "print(): Done deleting: " + LAN_ServerTemplateCopiedAsZip, userID, config);
                    }
                    catch (IOException exc)
                    {
                        WriteToLog(false, "print(): Zip deleting failed.: " + LAN_ServerTemplateCopiedAsZip + " : " + exc, "", config);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    WriteToLog(true, "print():  Openning the xml files inside the extract directory that have things to be editted/changed into values: ", userID, config);


                    string document2XmlHeaderContent = "";
                    string document3XmlHeaderContent = "";
                    string document4XmlHeaderContent = "";
                    string document5XmlFooterContent = "";
                    string document6XmlFooterContent = "";
                    string document7XmlFooterContent = "";
                    // document.xml and document.xml.rels are read without an existence check, so a
                    // template lacking either throws here and ends through the outer catch.
                    string inputText = File.ReadAllText(documentXML);
                    string contentFormatType = "";
                    string inputText2 = File.ReadAllText(documentXMLForImageTextsFilePath);
                    string _newHardcodedLine = string.Empty;



                    // Placeholder rows start at index 5. This means FolderName itself also becomes
                    // a placeholder that templates can use.
                    int countFilledColumns = 5;
                    // Column 0 of each row is the placeholder name and column 1 its value.
                    int nameColumn = 0;
                    int valueColumn = 1;
                    var csvArrayColumns = new List<string[]>();
                    var unicodeTypesToBeRemove = new List<string[]>();
                    var tempArrayDynamicPlaceHolderNames = new List<string>();
                    var csvItemsListOfPlaceHolders = new List<string>();
                    bool mQuantityCounting = true;

                    // Headers and footers that the template lacks keep an empty string, produce no
                    // matches and are not written back.
                    if (System.IO.File.Exists(document2XmlHeader))
                    {
                        document2XmlHeaderContent = File.ReadAllText(document2XmlHeader);
                    }
                    if (System.IO.File.Exists(document3XmlHeader))
                    {
                        document3XmlHeaderContent = File.ReadAllText(document3XmlHeader);
                    }
                    if (System.IO.File.Exists(document4XmlHeader))
                    {
                        document4XmlHeaderContent = File.ReadAllText(document4XmlHeader);
                    }
                    if (System.IO.File.Exists(document5XmlFooter))
                    {
                        document5XmlFooterContent = File.ReadAllText(document5XmlFooter);
                    }
                    if (System.IO.File.Exists(document6XmlFooter))
                    {
                        document6XmlFooterContent = File.ReadAllText(document6XmlFooter);
                    }
                    if (System.IO.File.Exists(document7XmlFooter))
                    {
                        document7XmlFooterContent = File.ReadAllText(document7XmlFooter);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);

                    // Copies rows 5 to the end into name and value pairs that feed
                    // checkMatchedPlaceHolder and the name list used to build the regular
                    // expressions.
                    while (countFilledColumns <= CommandToMSWord.Count() - 1)
                    {
                        WriteToLog(true, "print(): To be added to csvArrayColumns(before):" + CommandToMSWord[countFilledColumns][valueColumn], "", config);
                        // For MEDI_SELL only, an MQuantity value ending in " 1)" clears the flag
                        // and any other value sets it; the next MPrice then gets the translated
                        // "Total: " prefix when the flag is set. For example "Pack (qty 2)" turns
                        // the following MPrice "12.50" into "Total: 12.50", while "Pack (qty 1)"
                        // leaves it as it is.
                        if (CommandToMSWord[0][1] == "MEDI_SELL") // MEDI_SELL
                        {
                            if (CommandToMSWord[countFilledColumns][nameColumn] == "MQuantity")
                            {
                                WriteToLog(true, "print(): get last 3 char in the quantity:" + CommandToMSWord[countFilledColumns][valueColumn].Substring(CommandToMSWord[countFilledColumns][valueColumn].Length - 3), "", config);
                                // Substring(Length - 3) throws ArgumentOutOfRangeException for an
                                // MQuantity value shorter than three characters; the outer catch
                                // then exits.
                                if (CommandToMSWord[countFilledColumns][valueColumn].Substring(CommandToMSWord[countFilledColumns][valueColumn].Length - 3) == " 1)")
                                {
                                    mQuantityCounting = false;
                                }
                                else
                                {
                                    // The flag starts as true, so an MPrice row that comes before
                                    // any MQuantity row also gets the prefix.
                                    mQuantityCounting = true;
                                }
                            }

                            if (CommandToMSWord[countFilledColumns][nameColumn] == "MPrice")
                            {
                                if (mQuantityCounting)
                                {
                                    var QuantityWord = TranslatedString(config.LanguageSettings, "Total", "Total", "Total", "Totale", "Всего");
                                    WriteToLog(true, "print(): adding Total text(before):" + CommandToMSWord[countFilledColumns][valueColumn], "", config);
                                    // The row itself is changed, so the later MEDI_SELL block
                                    // building, which reads the same rows, sees the prefixed price
                                    // as well.
                                    CommandToMSWord[countFilledColumns][valueColumn] = QuantityWord + ": " + CommandToMSWord[countFilledColumns][valueColumn];
                                    WriteToLog(true, "print(): adding Total text(after):" + CommandToMSWord[countFilledColumns][valueColumn], "", config);
                                }

                            }

                        }


                        // A row with only a name and no tab throws here when column 1 is read.
                        var tempItems = new string[2];
                        tempItems[0] = CommandToMSWord[countFilledColumns][nameColumn];
                        // "☼" in a value is turned into CRLF, the only way a value can carry a
                        // line break through the tab- and line-based job file.
                        tempItems[1] = CommandToMSWord[countFilledColumns][valueColumn].Replace("☼", "\r\n");
                        csvArrayColumns.Add(tempItems);
                        csvItemsListOfPlaceHolders.Add(CommandToMSWord[countFilledColumns][nameColumn]);

                        countFilledColumns++;

                    }
                    unicodeTypesToBeRemove.AddRange(unicodeTypesToBeRemove);
                    tempArrayDynamicPlaceHolderNames.AddRange(csvItemsListOfPlaceHolders);

                    // Joins the names into one alternation; names A, B and C give "A\b|B\b|C", so
                    // each name but the last must end at a word boundary. Row 5 always reaches
                    // this point, so the list holds at least FolderName and the alternation is
                    // never empty. The names are inserted as regex text, so they must contain only
                    // characters with no regex meaning, such as letters, digits and underscores.
                    string constructArrayOfPlaceHolders = string.Join(@"\b|", tempArrayDynamicPlaceHolderNames);
                    WriteToLog(true, "print(): ---->" + constructArrayOfPlaceHolders, "", config);


                    // The pattern is a percent sign, any text without a percent sign, a known
                    // placeholder name, any such text, and a percent sign. partTopreserve holds two
                    // groups. This makes group 1 the opening "%", group 4 the name, and group 7 the
                    // closing "%", which is what "$1$4$7" below relies on.
                    string rgx2 = @"(" + startTagOfWhatToBeRemoved + @")" + partTopreserve + @"(" + constructArrayOfPlaceHolders + @")" + partTopreserve + @"(" + endTagOfWhatToBeRemoved + @")";
                    int matchCountREGEX = 0;

                    // These three template types get repeated blocks built from sub-template XML
                    // files in the LAN folder before the general placeholder pass runs.
                    if (CommandToMSWord[0][1] == "MEDI_SELL" || CommandToMSWord[0][1] == "MEDI_PRESCRIPTION" || CommandToMSWord[0][1] == "CAMERA")
                    {
                        WriteToLog(true, "print(): Insertion of the template for prescribed: ", userID, config);

                        WriteToLog(true, " print(): CommandToMSWord[0][1] --->>: " + CommandToMSWord[0][1], userID, config);
                        // The counter restarts at 0, so the loops below scan every row, including
                        // rows 0 to 4.
                        countFilledColumns = 0;

                        var soldORprescriptionManySubTemplate2 = "";
                        var soldORprescriptionSubTemplateType = "";

                        var imageTexts = "";
                        var tableStartCellOneText = "";
                        var templateForOneSoldLine = "";
                        var templateToBeForwarded = "";
                        var templateLocation = "";
                        var newpageTemplatePath = "";
                        var prescribedMedicamentsPlaceHolder = "";

                        var medicamentLine = "";
                        #region build the text required to printed in the word document.

                        // Each type picks the placeholder in document.xml that receives the built
                        // blocks and the sub-template file that provides one block.
                        if (CommandToMSWord[0][1] == "MEDI_PRESCRIPTION")
                        {
                            prescribedMedicamentsPlaceHolder = "PrescribedMedicaments";
                            soldORprescriptionSubTemplateType = "MEDI_PRESCRIPTION_ONE_MEDICAMENT.xml";
                            soldORprescriptionManySubTemplate2 = config.LANServerSettings + "\\" + soldORprescriptionSubTemplateType;
                            newpageTemplatePath = "";
                        }
                        else if (CommandToMSWord[0][1] == "MEDI_SELL")
                        {
                            prescribedMedicamentsPlaceHolder = "SoldMedicaments";
                            soldORprescriptionSubTemplateType = "MEDI_SELL_ONE_MEDICAMENT.xml";
                            soldORprescriptionManySubTemplate2 = config.LANServerSettings + "\\" + soldORprescriptionSubTemplateType;
                            // MEDI_SELL also reads a page-break fragment that goes between
                            // medicament blocks; it must exist, because a missing file throws here
                            // and ends through the outer catch.
                            newpageTemplatePath = File.ReadAllText(config.LANServerSettings + "\\MEDI_SELL_NEWPAGE.xml");
                        }
                        else if (CommandToMSWord[0][1] == "CAMERA")
                        {
                            templateToBeForwarded = File.ReadAllText(config.LANServerSettings + "\\CAMERA_ONE_IMAGE.xml");
                            templateLocation = File.ReadAllText(config.LANServerSettings + "\\CAMERA_ONE_IMAGE_RELATIONSHIP.xml");
                        }
                        else
                        {
                            WriteToLog(true, "ERROR: " +
                                CommandToMSWord[0][1] +
                                @" is Not in the list", userID, config);
                        }


                        WriteToLog(true, "1.check soldORprescriptionManySubTemplate: " + soldORprescriptionManySubTemplate2, "", config);
                        if (CommandToMSWord[0][1] == "CAMERA")
                        {

                            // Each MCameraFileName row adds one image. For a value "img7.jpg",
                            // nameBefore is "img7" (the text before the first dot), the
                            // relationship id is "rIdimg7", and the rels fragment points at
                            // "img7.png". Two files whose names share the part before the first
                            // dot get the same id and target name, and the second File.Move then
                            // throws because the target exists.
                            while (countFilledColumns <= CommandToMSWord.Count() - 1)
                            {
                                WriteToLog(true, "Reading current line: " + CommandToMSWord[countFilledColumns][nameColumn], "", config);
                                if (CommandToMSWord[countFilledColumns][nameColumn] == "MCameraFileName")
                                {
                                    // The fragments are re-read for each image, so each
                                    // replacement starts from a clean copy of the sub-template.
                                    templateToBeForwarded = File.ReadAllText(config.LANServerSettings + "\\CAMERA_ONE_IMAGE.xml");
                                    templateLocation = File.ReadAllText(config.LANServerSettings + "\\CAMERA_ONE_IMAGE_RELATIONSHIP.xml");
                                    var nameBefore = CommandToMSWord[countFilledColumns][valueColumn].Split('.')[0];
                                    var tempTemplateRelationshipId = "rId" + nameBefore;
                                    templateLocation = templateLocation.Replace(startTagOfWhatToBeRemoved + "CameraRelationshipID" + endTagOfWhatToBeRemoved, tempTemplateRelationshipId);
                                    imageTexts = imageTexts + (templateLocation.Replace(startTagOfWhatToBeRemoved + "CameraImageName" + endTagOfWhatToBeRemoved, nameBefore + ".png"));
                                    tableStartCellOneText = tableStartCellOneText + (templateToBeForwarded.Replace(startTagOfWhatToBeRemoved + "CameraRelationshipID" + endTagOfWhatToBeRemoved, tempTemplateRelationshipId));

                                    WriteToLog(true, "print(): Moving : " + Path.GetDirectoryName(Path.GetFullPath(fileFromExtracted)) + "\\" + (CommandToMSWord[countFilledColumns][valueColumn]) + " to " + SYSTEM_FOLDER_TEMP + "\\word\\media\\" + nameBefore + ".png", userID, config);
                                    // The photo is expected next to the job file, in the job
                                    // file's folder. The file is moved unchanged and only gets the
                                    // .png name. After the move it is no longer in the job folder.
                                    var cameraSourcePath = PathInsideFolder(Path.GetDirectoryName(Path.GetFullPath(fileFromExtracted)) + "\\", Path.GetDirectoryName(Path.GetFullPath(fileFromExtracted))
                                        + "\\" + (CommandToMSWord[countFilledColumns][valueColumn]));
                                    // The photo goes into the package's word\media folder under
                                    // the name that the rels fragment refers to.
                                    var cameraTargetPath = PathInsideFolder(SYSTEM_FOLDER_TEMP + "\\word\\media", SYSTEM_FOLDER_TEMP + "\\word\\media\\" + nameBefore + ".png");
                                    File.Move(cameraSourcePath, cameraTargetPath);
                                    WriteToLog(true, "print(): DONE Moving : " + Path.GetDirectoryName(Path.GetFullPath(fileFromExtracted)) + "\\" + (CommandToMSWord[countFilledColumns][valueColumn]) + " to " + SYSTEM_FOLDER_TEMP + "\\word\\media\\" + nameBefore + ".png", userID, config);
                                }
                                countFilledColumns++;
                            }

                            // All relationship fragments replace the single
                            // %RelationshipImagePath% marker in document.xml.rels.
                            inputText2 = inputText2.Replace(startTagOfWhatToBeRemoved + "RelationshipImagePath" + endTagOfWhatToBeRemoved, imageTexts);
                            WriteToLog(true, "print(): Creating: " + documentXMLForImageTextsFilePath, "", config);
                            File.Create(documentXMLForImageTextsFilePath).Close();
                            WriteToLog(true, "print(): DONE Creating: " + documentXMLForImageTextsFilePath, "", config);
                            WriteToLog(true, "print(): Clearing all text inside the document.xml file: ", userID, config);
                            File.WriteAllText(documentXMLForImageTextsFilePath, inputText2);
                            // All image fragments replace the single %CameraTemplate% marker in
                            // document.xml, in the order of the rows.
                            inputText = inputText.Replace(startTagOfWhatToBeRemoved + "CameraTemplate" + endTagOfWhatToBeRemoved, tableStartCellOneText);

                            WriteToLog(true, "print(): Accumulated current line1: " + tableStartCellOneText, "", config);
                            WriteToLog(true, "print(): Accumulated current line2: " + imageTexts, "", config);
                        }
                        else
                        {
                            WriteToLog(true, "print(): check soldORprescriptionManySubTemplate: " + soldORprescriptionManySubTemplate2, "", config);
                            // A missing sub-template raises FileNotFoundException, which is an
                            // IOException, so the catch shows a translated message and exits.
                            try
                            {
                                WriteToLog(true, "print(): reading the " + soldORprescriptionSubTemplateType, userID, config);
                                medicamentLine = File.ReadAllText(soldORprescriptionManySubTemplate2);
                            }
                            catch (IOException e)
                            {
                                WriteToLog(false, "print() ERROR: The template TemplateForOneMedicament " + medicamentLine + "does not exist in the directory " + config.LANServerSettings + "." + e, userID, config);
                                MessageBox.Show(TranslatedString(config.LanguageSettings, "ERROR: The template " + soldORprescriptionSubTemplateType + ". does not exist in the directory  " + config.LANServerSettings + ".", "FEHLER: Die Vorlage " + soldORprescriptionSubTemplateType + " existiert nicht im Verzeichnis  " + config.LANServerSettings + ".", "ERREUR: Le modèle " + soldORprescriptionSubTemplateType + " n'existe pas dans le répertoire  " + config.LANServerSettings + ".", "ERRORE: Il modello " + soldORprescriptionSubTemplateType + " non esiste nella directory  " + config.LANServerSettings + ".", "ОШИБКА: Шаблона " + soldORprescriptionSubTemplateType + " не существует в каталоге " + config.LANServerSettings + "."));
                                Environment.Exit(0);
                            }
                            WriteToLog(true, "print(): run only for MEDI_PRESCRIPTION or MEDI_SELL", userID, config);

                            WriteToLog(true, "print(): CommandToMSWord.Count()" + CommandToMSWord.Count(), userID, config);
                            // Counting the MQuantity rows first lets the loop below put a
                            // page-break fragment between blocks but not after the last one.
                            int countMQuantity = 0;// number of lines that has MQuantity
                            int counter = 0;
                            int count2 = 0;

                            while (counter <= CommandToMSWord.Count() - 1)
                            {
                                if (CommandToMSWord[counter][nameColumn] == "MQuantity")
                                {
                                    countMQuantity++;
                                }
                                counter++;
                            }

                            // Each MQuantity row starts a new block by appending the sub-template;
                            // every row then replaces its own %Name% in the whole accumulated
                            // text. Earlier blocks are already filled, so only the newest block
                            // still holds placeholders, and the rows for one medicament must
                            // follow its MQuantity row. With two MQuantity rows under MEDI_SELL
                            // the result is block, page break, block; MEDI_PRESCRIPTION has an
                            // empty page-break text, so its blocks simply follow one another.
                            while (countFilledColumns <= CommandToMSWord.Count() - 1)
                            {
                                if (CommandToMSWord[countFilledColumns][nameColumn] == "MQuantity")
                                {
                                    templateForOneSoldLine = templateForOneSoldLine + medicamentLine;

                                    if (count2 < countMQuantity - 1)
                                    {
                                        templateForOneSoldLine = templateForOneSoldLine + newpageTemplatePath;
                                    }

                                    count2++;
                                }
                                WriteToLog(true, startTagOfWhatToBeRemoved + CommandToMSWord[countFilledColumns][nameColumn] + endTagOfWhatToBeRemoved + "---->" + CommandToMSWord[countFilledColumns][valueColumn], userID, config);
                                templateForOneSoldLine = templateForOneSoldLine.Replace(startTagOfWhatToBeRemoved + CommandToMSWord[countFilledColumns][nameColumn] + endTagOfWhatToBeRemoved, CommandToMSWord[countFilledColumns][valueColumn]);

                                var tempLineString = CommandToMSWord[countFilledColumns][nameColumn];
                                if (!contentFormatType.Contains(tempLineString))
                                {
                                    contentFormatType = contentFormatType + "\r\n" + CommandToMSWord[countFilledColumns][nameColumn] + "\t" + CommandToMSWord[countFilledColumns][valueColumn];
                                }
                                countFilledColumns++;
                            }
                            // The finished blocks replace %PrescribedMedicaments% or
                            // %SoldMedicaments% in document.xml; the block text is not part of the
                            // header and footer parts.
                            inputText = inputText.Replace(startTagOfWhatToBeRemoved + prescribedMedicamentsPlaceHolder + endTagOfWhatToBeRemoved, templateForOneSoldLine);
                            WriteToLog(true, "print(): *******************" + inputText, userID, config);
                            WriteToLog(true, "print(): *******************" + startTagOfWhatToBeRemoved + prescribedMedicamentsPlaceHolder + endTagOfWhatToBeRemoved, userID, config);
                            WriteToLog(true, "print(): *******************" + templateForOneSoldLine, userID, config);
                        }
                        #endregion build the text required to printed in the word document.



                    }


                    WriteToLog(true, "print(): Start of cleaning rubbish", "", config);
                    // variable rgx - sample: %(((|[^%]+|.*?))(?i)(DoctorStampName1|DoctorStampPlace1|DoctorFullCountry1|DoctorFullName1|DoctorFullName1|DoctorFullName2|DoctorFullCountry2|DoctorStampName2)((|[^%]+|.*?))(%))(?i)
                    // constructArrayOfPlaceHolders: = DoctorStampName1\b|DoctorStampPlace1\b|DoctorFullCountry1\b|DoctorFullName1\b|DoctorFullName1\b|DoctorFullName2\b|DoctorFullCountry2\b|DoctorStampName2
                    matchCountREGEX = matchCountREGEX + Regex.Matches(inputText, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document2XmlHeaderContent, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document3XmlHeaderContent, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document4XmlHeaderContent, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document5XmlFooterContent, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document6XmlFooterContent, rgx2).Count;
                    matchCountREGEX = matchCountREGEX + Regex.Matches(document7XmlFooterContent, rgx2).Count;



                    WriteToLog(true, "print(): matchCountREGEX: " + matchCountREGEX, userID, config);

                    // Collapses each matched span to "%Name%" by keeping groups 1, 4 and 7 and
                    // dropping the text between them. For example "%</w:t><w:t>Title</w:t><w:t>%"
                    // becomes "%Title%", so a placeholder split by markup becomes the exact form
                    // that rgx3 looks for. A span that is already "%Title%" is left unchanged.
                    inputText = Regex.Replace(inputText, rgx2, @"$1$4$7");


                    document2XmlHeaderContent = Regex.Replace(document2XmlHeaderContent, rgx2, @"$1$4$7");
                    document3XmlHeaderContent = Regex.Replace(document3XmlHeaderContent, rgx2, @"$1$4$7");
                    document4XmlHeaderContent = Regex.Replace(document4XmlHeaderContent, rgx2, @"$1$4$7");
                    document5XmlFooterContent = Regex.Replace(document5XmlFooterContent, rgx2, @"$1$4$7");
                    document6XmlFooterContent = Regex.Replace(document6XmlFooterContent, rgx2, @"$1$4$7");
                    document7XmlFooterContent = Regex.Replace(document7XmlFooterContent, rgx2, @"$1$4$7");


                    WriteToLog(true, "print(): Accessing xmltext to get characters", userID, config);


                    WriteToLog(true, "print(): End of cleaning rubbish", "", config);

                    // Matches only the exact form "%Name%" with no characters in between; it is
                    // case-sensitive, so "%title%" is not replaced when the row is named "Title".
                    string rgx3 = @"(" + startTagOfWhatToBeRemoved + @")(" + constructArrayOfPlaceHolders + @")(" + endTagOfWhatToBeRemoved + @")";
                    string title = "";
                    Regex rgx = new Regex(rgx3);

                    WriteToLog(true, "print(): Start of substituting the placeholders", "", config);
                    // Runs after the collapsing step, which is why split placeholders are also
                    // replaced; the parts are filled independently, each with the full list of
                    // rows.
                    inputText = checkMatchedPlaceHolder(rgx, inputText, title, csvArrayColumns);
                    document2XmlHeaderContent = checkMatchedPlaceHolder(rgx, document2XmlHeaderContent, title, csvArrayColumns);
                    document3XmlHeaderContent = checkMatchedPlaceHolder(rgx, document3XmlHeaderContent, title, csvArrayColumns);
                    document4XmlHeaderContent = checkMatchedPlaceHolder(rgx, document4XmlHeaderContent, title, csvArrayColumns);
                    document5XmlFooterContent = checkMatchedPlaceHolder(rgx, document5XmlFooterContent, title, csvArrayColumns);
                    document6XmlFooterContent = checkMatchedPlaceHolder(rgx, document6XmlFooterContent, title, csvArrayColumns);
                    document7XmlFooterContent = checkMatchedPlaceHolder(rgx, document7XmlFooterContent, title, csvArrayColumns);






                    WriteToLog(true, "print(): End of substituting the placeholders", "", config);
                    WriteToLog(true, inputText, "", config);

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);

                    WriteToLog(true, "print(): End of insertion of the template: ", userID, config);
                    // The part is truncated to zero length before WriteAllText writes the new text
                    // into it.
                    File.Create(documentXML).Close();

                    WriteToLog(true, "print(): Clearing all text inside the document.xml file: ", userID, config);
                    File.WriteAllText(documentXML, inputText);
                    WriteToLog(true, "print(): writing the texts inside the document.xml file with the replaced values: ", userID, config);

                    // Only parts that exist in the extracted folder are written back; a missing
                    // header or footer is never created.
                    if (File.Exists(document2XmlHeader))
                    {
                        WriteToLog(true, "print(): Clearing all text inside the header1.xml file", userID, config);
                        File.Create(document2XmlHeader).Close();
                        WriteToLog(true, "print(): writing the texts inside the header1.xml file with the replaced values", userID, config);
                        File.WriteAllText(document2XmlHeader, document2XmlHeaderContent);
                    }
                    if (File.Exists(document3XmlHeader))
                    {
                        WriteToLog(true, "print(): writing the texts inside the header2xml file with the replaced values", userID, config);
                        File.Create(document3XmlHeader).Close();
                        WriteToLog(true, "print(): writing the texts inside the header2xml(WriteAllText) file with the replaced values", userID, config);
                        File.WriteAllText(document3XmlHeader, document3XmlHeaderContent);
                        WriteToLog(true, "print(): DONE writing the texts inside the header2xml file with the replaced values", userID, config);
                    }
                    if (File.Exists(document4XmlHeader))
                    {
                        WriteToLog(true, "print(): writing the texts inside the header3xml file with the replaced values", userID, config);
                        File.Create(document4XmlHeader).Close();
                        File.WriteAllText(document4XmlHeader, document4XmlHeaderContent);
                        WriteToLog(true, "print(): DONE writing the texts inside the header3xml file with the replaced values", userID, config);


                    }
                    if (File.Exists(document5XmlFooter))
                    {
                        WriteToLog(true, "print(): writing the texts inside the footer1xml file with the replaced values", userID, config);
                        File.Create(document5XmlFooter).Close();
                        File.WriteAllText(document5XmlFooter, document5XmlFooterContent);
                        WriteToLog(true, "print(): DONE writing the texts inside the footer1xml file with the replaced values", userID, config);


                    }
                    if (File.Exists(document6XmlFooter))
                    {
                        WriteToLog(true, "print(): writing the texts inside the footer2xml file with the replaced values", userID, config);
                        File.Create(document6XmlFooter).Close();
                        File.WriteAllText(document6XmlFooter, document6XmlFooterContent);
                        WriteToLog(true, "print(): DONE writing the texts inside the footer2xml file with the replaced values", userID, config);


                    }
                    if (File.Exists(document7XmlFooter))
                    {
                        WriteToLog(true, "print(): writing the texts inside the footer3xml file with the replaced values", userID, config);
                        File.Create(document7XmlFooter).Close();
                        File.WriteAllText(document7XmlFooter, document7XmlFooterContent);
                        WriteToLog(true, "print(): DONE writing the texts inside the footer3xml file with the replaced values", userID, config);


                    }

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    // Finding a patient folder if exising
                    int countFolder2 = 0;
                    string PathOfSamePatientIDFolderName2 = "";
                    // Repeats the prefix lookup after the earlier rename, this time without
                    // sorting, to check what is now on disk.
                    var byThePatientCreatedDateArrangement2 = Directory
                                .EnumerateDirectories(config.LANServerSettings, CommandToMSWord[5][1].Remove(5) + '*');

                    WriteToLog(true, "print(): Looping into each directories inside:" + config.LANServerSettings + CommandToMSWord[5][1].Remove(5), userID, config);
                    foreach (var dir in byThePatientCreatedDateArrangement2)
                    {
                        WriteToLog(true, "print(): Inside foreach (string dir in MainDir): " + dir, userID, config);
                        countFolder2 = countFolder2 + 1;
                        WriteToLog(true, "print(): FolderwithsamePatientID: " + Convert.ToString(countFolder2) + dir, userID, config);
                        PathOfSamePatientIDFolderName2 = dir;
                        WriteToLog(true, "print(): PathOfSamePatientIDFolderName: " + PathOfSamePatientIDFolderName2, userID, config);
                    }
                    WriteToLog(true, "print(): END Looping into each directories inside:" + config.LANServerSettings + CommandToMSWord[5][1].Remove(5), userID, config);




                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    WriteToLog(true, "print(): Outide foreach FolderwithsamePatientID: " + Convert.ToString(countFolder2), userID, config);
                    WriteToLog(true, "print(): Total folder with the same name for " + CommandToMSWord[5][1].Remove(5) + ":" + countFolder2, userID, config);
                    // Only when exactly one folder carries the prefix is it compared with, and if
                    // needed renamed to, the expected patient folder; with none or with several,
                    // nothing is moved here.
                    if (countFolder2 <= 1)
                    {
                        if (countFolder2 == 1)
                        {

                            WriteToLog(true, "print(): verified. We just have one folder for it.", userID, config);
                            WriteToLog(true, "print(): checking if the patient name has changed:.", userID, config);
                            // The trailing backslash matches the form of PatientsDirectoryPath, so
                            // that Path.GetFullPath gives equal strings for the same folder; the
                            // comparison is still case-sensitive.
                            PathOfSamePatientIDFolderName2 = PathOfSamePatientIDFolderName2 + @"\";

                            var fullPath__PathOfSamePatientIDFolderName = Path.GetFullPath(PathOfSamePatientIDFolderName2);
                            var fullPath__PatientsDirectoryPath = Path.GetFullPath(PatientsDirectoryPath);
                            WriteToLog(true, "print(): fullPath__PathOfSamePatientIDFolderName: " + fullPath__PathOfSamePatientIDFolderName, userID, config);
                            WriteToLog(true, "print(): fullPath__PatientsDirectoryPath: " + fullPath__PatientsDirectoryPath, userID, config);

                            if (fullPath__PathOfSamePatientIDFolderName != fullPath__PatientsDirectoryPath)
                            {
                                WriteToLog(true, "print(): Not equal... we rename them into " + PatientsDirectoryPath, userID, config);
                                Directory.Move(PathOfSamePatientIDFolderName2, PatientsDirectoryPath);
                                WriteToLog(true, "print(): Renaming done! : " + PatientsDirectoryPath, userID, config);
                            }
                            else
                            {
                                WriteToLog(true, "print(): the two folderNames are equal, proceed with the next process.: " + PatientsDirectoryPath, userID, config);
                            }


                        }

                    }

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    #region create the directory of the patient if not exisitng, then get the next letter number
                    string letterNumberSuffix = "";
                    int tempIntCounter = 1;
                    int maxValue = 0;

                    WriteToLog(true, "print(): Check if " + PatientsDirectoryPath + " is existing", userID, config);
                    if ((Directory.Exists(PatientsDirectoryPath)))
                    {
                        WriteToLog(true, "print(): EXSITING: " + PatientsDirectoryPath, userID, config);
                        WriteToLog(true, "print(): Searching for all CommandToMSWord[0][1]+_??? to know what file name is nex", userID, config);
                        // Finds earlier letters of the same template, named like
                        // TEMPLATE_NNN.docx, so the new letter can take the next number.
                        var allFiles = Directory.GetFiles(PatientsDirectoryPath, CommandToMSWord[0][1] + "_???*.docx");

                        foreach (var file in allFiles)
                        {
                            // Takes the three characters after the template name and underscore;
                            // "MEDI_SELL_012.docx" gives "012". Text that is not a number makes
                            // TryParse set the counter to 0, so such a file does not raise the
                            // maximum.
                            letterNumberSuffix = Path.GetFileName(file).Substring(CommandToMSWord[0][1].Length + 1);
                            letterNumberSuffix = letterNumberSuffix.Substring(0, 3);
                            int.TryParse(letterNumberSuffix, out tempIntCounter);
                            maxValue = Math.Max(maxValue, tempIntCounter);
                        }

                    }
                    else
                    {
                        WriteToLog(true, "print(): NOT EXSITING: " + PatientsDirectoryPath, userID, config);
                        WriteToLog(true, "print(): Creating directory: " + PatientsDirectoryPath, userID, config);
                        Directory.CreateDirectory(PatientsDirectoryPath);
                        WriteToLog(true, "print(): DONE Creating directory: " + PatientsDirectoryPath, userID, config);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    // With letters 004 and 012 present, maxValue is 12 and the next number is 13,
                    // which becomes "_013". Numbers 1 to 9 get two zeros and 10 to 99 one; from
                    // 1000 on none of the three branches runs, and the suffix keeps the three
                    // characters last read in the loop.
                    int countNumber = maxValue + 1;
                    if (countNumber <= 9)
                    {
                        letterNumberSuffix = "_00" + Convert.ToString(countNumber);
                    }
                    if (countNumber >= 10 && countNumber <= 99)
                    {
                        letterNumberSuffix = "_0" + Convert.ToString(countNumber);
                    }
                    if (countNumber >= 100 && countNumber <= 999)
                    {
                        letterNumberSuffix = "_" + Convert.ToString(countNumber);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    #endregion create the directory of the patient if not exisitng, then get the next letter number

                    string letterName = CommandToMSWord[0][1] + letterNumberSuffix;
                    WriteToLog(true, "print(): path+filename of the patientLetter:", userID, config);

                    string documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2 = "";



                    // The packed result is first written with a .zip name and then renamed to
                    // .docx, and both paths must stay inside the patient folder.
                    string documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename = PathInsideFolder(PatientsDirectoryPath, PatientsDirectoryPath + letterName + ".zip");
                    documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2 = PathInsideFolder(PatientsDirectoryPath, PatientsDirectoryPath + letterName + ".docx");

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    WriteToLog(true, "print(): rezipping the eddited .xml file/s:", userID, config);
                    try
                    {
                        WriteToLog(true, "print(): rezipping the eddited .xml file/s:", userID, config);
                        WriteToLog(true, "print(): starting to zip " + SYSTEM_FOLDER_TEMP + " into " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename, userID, config);
                        // ZipFile.CreateFromDirectory throws IOException when the target zip
                        // already exists, so a leftover zip with this name ends the process
                        // through the catch below.
                        ZipFile.CreateFromDirectory(SYSTEM_FOLDER_TEMP, documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename);
                        WriteToLog(true, "print(): DONE zipping " + SYSTEM_FOLDER_TEMP + " into " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename, userID, config);
                    }
                    catch (IOException)
                    {
                        WriteToLog(false, "print(): ERROR zipping " + SYSTEM_FOLDER_TEMP + " into " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename, userID, config);
                        WriteToLog(false, "print(): ERROR zipping " + SYSTEM_FOLDER_TEMP + " into " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename, userID, config);
                        // The extract folder, which holds the only filled copy, is kept.
                        Environment.Exit(0);
                    }
                    WriteToLog(true, "print(): Making it a .docx file again:", userID, config);
                    try
                    {
                        WriteToLog(true, "print(): Trying to rename " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename + " into " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);
                        // A rename failure, for example because the .docx already exists, is only
                        // logged; the .zip then stays in the patient folder and the later open or
                        // print step refers to a .docx that was not made by this run.
                        File.Move(documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename, documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2);
                        WriteToLog(true, "print(): DONE renaming " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename + " into " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);
                    }
                    catch (IOException e)
                    {
                        WriteToLog(true, "print(): ERROR renaming " + documentWithEditedInfoToBeSaveAsZipInsteadOfDocxRename + " into " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);
                        WriteToLog(false, "ERROR: Making it a .docx file again:" + e, userID, config);
                    }
                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);

                    WriteToLog(true, "print(): Deleting all things inside ExtractLocation:", userID, config);
                    // Removes the SYSTEM folder once its content has been packed; from here on the
                    // patient folder holds only the finished letter.
                    DeleteExtractFolder(SYSTEM_FOLDER_TEMP, config);

                    int delayTime = 2000;
                    Process myProcess = new Process();

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    // Edit opens the letter through the shell's file association and then ends the
                    // whole process, so readWebappFile does not delete this job file or reach
                    // later ones in this run.
                    if (CommandToMSWord[1][1] == "Edit")
                    {

                        WriteToLog(true, "print(): Starting To Open The Word Docs: EDIT", userID, config);

                        ProcessStartInfo startInfo = new ProcessStartInfo(documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2);
                        startInfo.CreateNoWindow = true;
                        startInfo.WindowStyle = ProcessWindowStyle.Normal;


                        WriteToLog(true, "print(): Staring process LocalMSWord", userID, config);
                        try
                        {
                            myProcess = Process.Start(startInfo);
                        }
                        catch (IOException e)
                        {
                            WriteToLog(false, "print(): ERROR:EDIT part.... Cannot start MSWord" + e, userID, config);
                        }
                        WriteToLog(true, "print(): Exit LocalMSWord", userID, config);

                        WriteToLog(true, "print(): Trying to delete:" + Application.StartupPath + "extracted" + secondRandomNumber, userID, config);
                        // Also removes a folder named "extracted" plus the run number next to the
                        // executable; a missing folder is only logged by DeleteExtractFolder.
                        DeleteExtractFolder(Path.Combine(Application.StartupPath, "extracted" + secondRandomNumber), config);
                        WriteToLog(true, "print(): Done deleting :" + Application.StartupPath + "extracted" + secondRandomNumber, userID, config);

                        Environment.Exit(0);
                    }
                    else
                    {
                        if (CommandToMSWord[1][1] == "Print" && CommandToMSWord[3][1] == "A4")
                        {
                            WriteToLog(true, "print(): Staring Print A4", userID, config);

                            // A4 printing uses the shell's Print verb for .docx files, so the
                            // printer is the one the associated program chooses; no printer name
                            // is passed.
                            var info = new System.Diagnostics.ProcessStartInfo(documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2)
                            {
                                Verb = "Print",
                                CreateNoWindow = true,
                                WindowStyle = ProcessWindowStyle.Minimized
                            };
                            try { myProcess = System.Diagnostics.Process.Start(info); }
                            catch (IOException e)
                            {
                                WriteToLog(false, "print(): ERROR:Print part A4.... Cannot start MSWord" + e, userID, config);
                            }


                        }
                        else if (CommandToMSWord[1][1] == "Print" && CommandToMSWord[3][1] == "Label")
                        {

                            try
                            {
                                WriteToLog(true, "print(): Staring Print Label: " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);

                                // Label printing uses the PrintTo verb with the quoted label
                                // printer name as the argument.
                                var info = new System.Diagnostics.ProcessStartInfo(documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2)
                                {
                                    Verb = "PrintTo",
                                    Arguments = Printername,
                                    CreateNoWindow = true,
                                    WindowStyle = ProcessWindowStyle.Minimized
                                };
                                try { myProcess = System.Diagnostics.Process.Start(info); }
                                catch (IOException e)
                                {
                                    WriteToLog(false, "print(): ERROR:Print part Label.... Cannot start MSWord" + e, userID, config);
                                }

                                WriteToLog(true, "print(): Printing succeeded " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);

                                WriteToLog(true, "print(): LMSWprocess: " + myProcess, userID, config);


                            }
                            catch (IOException exc2)
                            {
                                WriteToLog(false, "print(): Error Printing!: " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2 + exc2, userID, config);
                            }

                            System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                        }
                        else
                        {
                            WriteToLog(false, "print(): The program hasn't receive the event to be created for this files. " +
                                            "\r\nPrint XOR Edit was not supplied with the correct value.", userID, config);
                            Environment.Exit(0);
                        }
                    }

                    WriteToLog(true, "print(): Finished printing!!!", userID, config);

                    System.Threading.Thread.Sleep(config.DelayInMillisecondsSettings);
                    // The wait covers the printing process before a FALSE StoreDocument deletes
                    // the file. The extra delays add room for the printer to finish reading the
                    // document. Process.Start gives null when the document went to a program that
                    // was already running; there is then no process to wait for.
                    if (myProcess != null)
                        myProcess.WaitForExit();
                    System.Threading.Thread.Sleep(delayTime);
                    // The file is removed only when StoreDocument is FALSE and the printing
                    // process has ended or there was none; StoreDocument TRUE keeps it in the
                    // patient folder.
                    if (CommandToMSWord[2][1].ToUpper() == "FALSE" && (myProcess == null || myProcess.HasExited))
                    {
                        WriteToLog(true, "DELETING: " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, "", config);
                        try
                        {
                            System.Threading.Thread.Sleep(delayTime);
                            // Goes through permanentDeleteOrRecycleBin, so with logging on the
                            // letter ends up in the recycle bin rather than being gone for good.
                            permanentDeleteOrRecycleBin(false, (documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2), config);

                            WriteToLog(true, "print(): The StoreDocument is = FALSE therefore after printing the file, the program would delete it immediately.", userID, config);
                        }
                        catch (IOException exc)
                        {
                            WriteToLog(false, "print(): Failed! Deleting of the: " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2 + " " + exc, userID, config);
                        }
                    }
                    else
                    {
                        WriteToLog(true, "print(): We are not deleting the document: " + documentWithEditedInfoToBeSaveAsDocxInsteadOfZipRename2, userID, config);
                    }
                }
                else
                {
                    WriteToLog(false, "print(): The template " + CommandToMSWord[0][1] + ".docx does not exist in the directory " + config.LANServerSettings + ".", userID, config);
                    MessageBox.Show(TranslatedString(config.LanguageSettings, "ERROR: The template " + CommandToMSWord[0][1] + ".docx does not exist, in the directory  " + config.LANServerSettings + ". So either rename or create this template, or correct the file name in the web application on the Main Menu > Doctor's Office > Letters and Labels screen.", "FEHLER: Die Vorlage " + CommandToMSWord[0][1] + ".docx existiert nicht, im Verzeichnis  " + config.LANServerSettings + ". Benennen Sie also entweder diese Vorlage um oder erstellen Sie sie, oder korrigieren Sie den Dateinamen in der Webanwendung im Bildschirm Hauptmenü > Arztpraxis > Briefe und Etiketten.", "ERREUR: Le modèle " + CommandToMSWord[0][1] + ".docx n'existe pas, dans le répertoire  " + config.LANServerSettings + ". Renommez ou créez ce modèle, ou corrigez le nom du fichier dans l'application Web sur l'écran Menu principal > Bureau du médecin > Lettres et étiquettes.", "ERRORE: Il modello " + CommandToMSWord[0][1] + ".docx non esiste, nella directory  " + config.LANServerSettings + ". Quindi, rinominare o creare questo modello, oppure correggere il nome del file nell'applicazione web nella schermata Menu principale > Studio medico > Lettere ed etichette.", "ОШИБКА: Шаблона " + CommandToMSWord[0][1] + ".docx не существует в каталоге " + config.LANServerSettings + ". Поэтому либо переименуйте или создайте этот шаблон, либо исправьте имя файла в веб-приложении на экране Главное меню > Офис доктора > Письма и ярлыки."));
                    Environment.Exit(0);
                }
            }
            catch (Exception exc3)
            {

                // The full exception text, including the stack trace, goes to the log before the
                // case is chosen.
                WriteToLog(false, exc3.ToString(), "", config);

                // This detects a template locked by another user by searching the exception text,
                // which is English and includes the template path ("The process cannot access the
                // file '<path>' because it is being used by another process."). In that case the
                // process keeps running. readWebappFile then deletes the job file and goes on with the next one.
                // All other errors clean up and exit.
                if (exc3.ToString().Contains("'" + PathTemplateToBeCopied + "' because it is being used by another process"))
                {
                    WriteToLog(false, "print(): used by another process " + PathTemplateToBeCopied, userID, config);
                    if (Directory.Exists(SYSTEM_FOLDER_TEMP))
                    {
                        WriteToLog(false, "print(): DELETING: " + SYSTEM_FOLDER_TEMP, "", config);
                        DeleteExtractFolder(SYSTEM_FOLDER_TEMP, config);
                        WriteToLog(false, "print(): DELETED: " + SYSTEM_FOLDER_TEMP, "", config);
                    }
                    WriteToLog(false, "print(): I cannot use the template " + PathTemplateToBeCopied + " (in the folder " + config.LANServerSettings + "), since it is currently being edited.\n\rPlease close it first (or ask your teammate to close it) before writing a letter using this template.", userID, config);
                }
                else
                {
                    if (Directory.Exists(SYSTEM_FOLDER_TEMP))
                    {
                        DeleteExtractFolder(SYSTEM_FOLDER_TEMP, config);
                    }
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Resolves baseFolder to an absolute path with exactly one trailing separator, an empty or
        /// null base meaning the current directory, and requires the resolved path to start with
        /// it, ignoring case. For example base "S:\L" and path "S:\L\..\X.docx" resolve to "S:\L\"
        /// and "S:\X.docx", so it throws UnauthorizedAccessException. The base folder itself does
        /// not pass, because its resolved form lacks the trailing separator. On success the path is
        /// returned as given, not in resolved form.
        /// </summary>
        private static string PathInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The path " + path + " is outside of the folder " + baseFolder + ".");
            }
            return path;
        }

        /// <summary>
        /// Which deletion is used depends on the log setting: with "TRUE" or "2" files and folders
        /// go to the recycle bin, otherwise they are deleted permanently. A target that no longer
        /// exists is only logged, so repeated or late calls do not throw.
        /// </summary>
        public static void permanentDeleteOrRecycleBin(bool isDirectory, string file, ConfigSettings config)
        {
            if ((config.LogFileSettings.ToUpper() == "TRUE") || (config.LogFileSettings.ToUpper() == "2"))
            {
                WriteToLog(true, "permanentDeleteOrRecycleBin(): Trying to put the file into the RECYCLE BIN", "", config);
                if (isDirectory)
                {
                    if (Directory.Exists(file))
                    {
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): Trying to delete this directory : " + file, "", config);
                        // With UIOption.OnlyErrorDialogs, progress is not shown, but an error can
                        // still show a dialog that waits for the user.
                        FileSystem.DeleteDirectory(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): DONE to delete this directory : " + file, "", config);
                    }
                    else
                    {
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): The Directory is not existing anymore!", "", config);
                    }
                }
                else
                {
                    if (File.Exists(file))
                    {
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): Trying to delete this file : " + file, "", config);
                        FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): DONE to delete this directory : " + file, "", config);
                    }
                    else
                    {
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): The file is not existing anymore!", "", config);
                    }
                }
            }
            else
            {
                WriteToLog(true, "permanentDeleteOrRecycleBin(): Trying to delete the file PERMANENTLY", "", config);
                if (isDirectory)
                {
                    if (Directory.Exists(file))
                    {
                        // The recursive flag removes the folder with everything inside it.
                        Directory.Delete(file, true);
                    }
                    else
                    { WriteToLog(true, "permanentDeleteOrRecycleBin(): The Directory is not existing anymore!", "", config); }
                }
                else
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                    else
                    {
                        WriteToLog(true, "permanentDeleteOrRecycleBin(): The file is not existing anymore!", "", config);
                    }
                }
            }
        }


        /// <summary>
        /// Reads each files
        /// </summary>
        public static void readWebappFile(string foldername, string secondRandomNumber, string WebApp, ConfigSettings config)
        {
            // Looks only at files directly inside the folder; a missing folder makes
            // Directory.GetFiles throw, and the unhandled-exception handler from Main reports it.
            string[] webappFiles = new string[0];
            webappFiles = Directory.GetFiles(foldername);
            foreach (string file in webappFiles) // Every File
            {

                // The extension comparison is exact and case-sensitive: with WebApp "abc",
                // "job.abc" is processed and "job.ABC" is not.
                if (Path.GetExtension(file) == ("." + WebApp)) // if WEB APP NAME is found.
                {
                    WriteToLog(true, "Looping:" + file, "", config);
                    // Print can end the process itself; control returns here only after a job that
                    // completed without exiting or that failed on a locked template.
                    Print(file, "", secondRandomNumber, config);
                    try
                    {
                        // The job file is removed after processing, whether the letter was
                        // produced or the template was locked, so a job is not picked up twice.
                        permanentDeleteOrRecycleBin(false, file, config);
                        WriteToLog(true, "DELETE FILE: " + file, "", config);
                    }
                    catch (IOException exc)
                    {
                        WriteToLog(false, "ERROR: DELETE FILE: " + file + " " + exc, "", config);
                    }
                }
            }
        }

        /// <summary>
        /// True - Found / False - Otherwise
        /// </summary>
        /// <returns></returns>
        public static bool checkPrinterExists(ConfigSettings config)
        {
            // An empty label printer name counts as found, which leaves that case to the checks in
            // Print; otherwise a name is found when it equals an installed printer after trimming
            // and ignoring case.
            bool printerFound = true;
            if (config.LabelPrinterSettings == "")
            {
                printerFound = true;
                WriteToLog(true, "Label Printer is Empty", "", config);
            }
            else
            {
                printerFound = PrinterSettings.InstalledPrinters.Cast<string>().Any(name => config.LabelPrinterSettings.ToUpper().Trim() == name.ToUpper().Trim());
                WriteToLog(true, "Label Printer is found:" + printerFound, "", config);
            }
            return printerFound;

        }


        /// <summary>
        /// Entry point. Expected arguments: 0 is the job folder prefix, 1 is a number appended to
        /// that prefix, 2 is the comma-separated settings, and 3 must parse as a boolean.
        /// Convert.ToBoolean throws on any other text. Missing arguments throw
        /// IndexOutOfRangeException before the unhandled-exception handler below is attached, so
        /// such a start fails without a message box.
        /// </summary>
        private static void Main(string[] args)
        {
            string documentFolderName = args[0];
            string secondRandomNumber = args[1];

            string configData = args[2];
            Boolean respectConfigSettings = Convert.ToBoolean(args[3]);
            // All later steps read their settings from this one object, which is passed down to
            // every method.
            ConfigSettings config = new ConfigSettings(configData);
            WriteToLog(true, "SUCCEEDED: " + config.WEB_APP_NAMESettings + "_W.exe", "", config);

            string infoMessage =
                TranslatedString(config.LanguageSettings, "INFO:  Please minimize this program (this black window), but do not close (quit) this program. Otherwise, your practice administration will also be limited: \n*You will not be able to open the patient files.\n*You would not be able to write a letter concerning a patient.\n*You would no longer be able to print a KG label.\n*You would no longer be able to print or display an invoice on the screen.\n- Do not pin this program to the taskbar. ", "HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster), aber schliessen (beenden) Sie dieses Programm nicht. Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:\n*Sie könnten die Patientendossiers nicht mehr öffnen.\n*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben.\n*Sie könnten keine KG-Etikette mehr drucken.\n*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen.\n- Heften Sie dieses Programm nicht an der Taskleiste an. ", "INFO : Veuillez minimiser ce programme (cette fenêtre noire), mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :\n*Vous ne pourrez plus ouvrir les dossiers des patients.\n*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient.\n*Vous ne pourrez plus imprimer d'étiquette KG.\n*Vous ne pourrez plus imprimer ou afficher une facture à l'écran.\n- N'épinglez pas ce programme à la barre des tâches. ", "INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:\n*Non sareste più in grado di aprire i file dei pazienti.\n*Non saresti in grado di scrivere una lettera riguardante un paziente.\n*Non sareste più in grado di stampare un'etichetta KG.\n*Non sarà più possibile stampare o visualizzare una fattura sullo schermo.\n- Non appuntate questo programma sulla barra delle applicazioni. ", "ИНФО: Пожалуйста, сверните эту программу (это черное окно), но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:\n*Вы больше не сможете открывать файлы пациентов.\n*Вы не сможете написать письмо, касающееся пациента.\n*Вы больше не сможете печатать этикетку KG.\n*Вы больше не сможете распечатать или отобразить счет-фактуру на экране.\n- Не закрепляйте эту программу на панели задач. ");
            Console.WriteLine("\n" + infoMessage);

            // For Catching all sorts of error
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Add the event handler for handling non-UI thread exceptions to the event.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, arg) =>
            {
                WriteToLog(false, "Unhandled exception: " + arg.ExceptionObject, "", config);
                MessageBox.Show(TranslatedString(config.LanguageSettings, "ERROR: Sorry, there is an error in the program for letters or labels. Please try again.", "FEHLER: Entschuldigung, hier ist dem Programm rund um Briefe oder Etiketten ein Fehler unterlaufen. Bitte versuchen Sie es erneut.", "ERREUR : Désolé, il y a une erreur dans le programme pour les lettres ou les étiquettes. Veuillez réessayer.", "ERRORE: Spiacente, c'è un errore nel programma per le lettere o le etichette. Per favore, riprovaci di nuovo.", "ОШИБКА: Извините, в программе есть ошибка для букв или меток. Пожалуйста, попробуйте еще раз."));
                Environment.Exit(0);
            });
            #region Quickstart

            WriteToLog(true, "START", "", config);

            // The job folder is the prefix with the number appended directly, with no separator:
            // "D:\In\job" and "77" give "D:\In\job77".
            string workingDirectory = documentFolderName + secondRandomNumber;
            // Processes every matching job file once and returns; there is no loop that waits for
            // new files.
            readWebappFile(workingDirectory, secondRandomNumber, config.WEB_APP_NAMESettings, config);
            #endregion Quickstart

            WriteToLog(true, "END", "", config);
            WriteToLog(true, "ENDING: " + config.WEB_APP_NAMESettings + "_W.exe", "", config);

        }
    }
}
