/*
 * Takes a downloaded package named on the command line and renames it in the download folder. It
 * unpacks the package into a temporary folder beside the program and starts a matching executable,
 * passing the settings on as arguments. Main parses the settings string into one ConfigSettings,
 * which every other method receives for logging and deletion behaviour. ProcessFile removes an
 * earlier local copy and calls extractFolders; on success it launches the executable, and on
 * failure it shows a translated message and exits. Deletion and extraction retry with growing
 * waits from waitingTime, and WriteToLog ends the process when config.txt is absent or the
 * settings have the wrong field count.
 */
using System;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.IO.Compression;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

namespace UnzipWebappFile
{
    class Program
    {
        /// <summary>
        /// Computes a back-off delay in milliseconds from the zero-based attempt number: 50, plus a
        /// random offset in -7..6, plus 635·√counter, plus 8.057·(e^counter − 1). Counter 0 gives
        /// 43..56 ms, counter 1 about 699 ms (50+635+13.8), and counter 4 about 1752 ms
        /// (50+1270+431.8). The exponential term then dominates: counter 11 comes to about 484,550
        /// ms.
        /// </summary>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public static int waitingTime(int counter)
        {
            Double randomMS;
            int waitTimeMS;
            Random r = new Random();
            randomMS = r.Next(-7, 7);
            waitTimeMS = Convert.ToInt32(Math.Round((50 + randomMS + (635 * Math.Sqrt(counter)) + (8.057 * (Math.Exp(counter) - 1)))));
            return waitTimeMS;
        }
        /// <summary>
        /// Deletes a file or, with isDirectory, a whole directory tree, and never throws to the
        /// caller. When config.txt exists and LogFileSettings is exactly "TRUE", "1" or "2"
        /// (case-sensitive here, unlike in WriteToLog), the item goes to the Recycle Bin with up to
        /// 12 attempts separated by waitingTime delays. Any other setting deletes permanently in a
        /// single attempt and logs a failure.
        /// </summary>
        public static void permanentDeleteOrRecycleBin(bool isDirectory, string file, ConfigSettings config)
        {
            Boolean deleted = false;
            int deleteCounter = 0;
            int deleteCounterMax = 12;
            String err_str = "";

            if (File.Exists(Path.Combine(Application.StartupPath, config.configFilename)))
            {
                if (config.LogFileSettings == "TRUE" || config.LogFileSettings == "1" || config.LogFileSettings == "2")
                {
                    if (isDirectory)
                    {
                        do
                        {
                            try
                            {
                                FileSystem.DeleteDirectory(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                                WriteToLog(true, "INFO: success DeleteDirectory", "", config);
                                deleted = true;
                            }
                            catch (Exception e)
                            {
                                // A failed attempt k (counting from 0) sleeps waitingTime(k)
                                // before the next try, so the first wait is about 50 ms and each
                                // later wait is longer.
                                if (deleteCounter < deleteCounterMax)
                                {
                                    int waitingTimeMS = waitingTime(deleteCounter);
                                    WriteToLog(false, "WARNING: File" + file + " Wait time: " + waitingTimeMS.ToString() + " ms / " + e.ToString(), "", config, alwaysLog: true);
                                    Thread.Sleep(waitingTimeMS);

                                }
                                err_str = e.ToString();
                                deleteCounter += 1;
                            }
                        }
                        while ((deleted == false) && (deleteCounter < deleteCounterMax));
                        // The counter reaches 12 only when all 12 attempts threw; err_str then
                        // holds the text of the last exception.
                        if (deleteCounter == deleteCounterMax)
                        {
                            WriteToLog(false, "ERROR: Deleting directory :" + file + " " + err_str, "", config, alwaysLog: true);
                        }
                    }
                    else
                    {
                        do
                        {
                            try
                            {
                                FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                                WriteToLog(true, "INFO: success deleting a file", "", config);
                                deleted = true;
                            }
                            catch (Exception e)
                            {
                                if (deleteCounter < deleteCounterMax)
                                {
                                    int waitingTimeMS = waitingTime(deleteCounter);
                                    WriteToLog(false, "WARNING: File" + file + " Wait time: " + waitingTimeMS.ToString() + " ms / " + e.ToString(), "", config, alwaysLog: true);
                                    Thread.Sleep(waitingTimeMS);
                                }
                                err_str = e.ToString();
                                deleteCounter += 1;
                            }
                        } while ((deleted == false) && (deleteCounter < deleteCounterMax));
                        if (deleteCounter >= deleteCounterMax)
                            WriteToLog(false, "ERROR: Deleting file Path :" + file + " " + err_str, "", config, alwaysLog: true);
                    }
                }
                else
                {
                    // Directory.Delete with true removes the whole tree; a failure is logged once
                    // and not retried.
                    if (isDirectory)
                    {
                        try
                        {
                            Directory.Delete(file, true);
                            deleted = true;
                        }
                        catch (Exception e)
                        {
                            WriteToLog(false, "ERROR: Deleting permanently a directory: " + e.ToString(), "", config, alwaysLog: true);
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Delete(file);
                            deleted = true;
                        }
                        catch (Exception e)
                        {
                            WriteToLog(false, "ERROR: Deleting a file permanently: " + e.ToString(), "", config, alwaysLog: true);
                        }
                    }
                }
            }
            else
            {
                // WriteToLog itself shows a message box and ends the process when config.txt is
                // missing from the startup folder.
                WriteToLog(false, "ERROR: config.txt is missing.", "", config, alwaysLog: true);
                if (isDirectory)
                {
                    try
                    {
                        Directory.Delete(file, true);
                        deleted = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        File.Delete(file);
                        deleted = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Picks one of five texts through a dictionary lookup. Language must be exactly "EN",
        /// "DE", "FR", "IT" or "RU"; any other value makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static string TranslatedString(string Language, string EN, string DE, string FR, string IT, string RU)
        {
            var translations = new Dictionary<string, string>();
            translations["EN"] = EN;
            translations["DE"] = DE;
            translations["FR"] = FR;
            translations["IT"] = IT;
            translations["RU"] = RU;
            return translations[Language];
        }
        /// <summary>
        /// Appends one timestamped line to log.txt in the startup folder, and checks the
        /// environment on every call first. A missing config.txt, or a settings array whose length
        /// is not 13, gets a note in log.txt, a message box and Environment.Exit(0). A type of true
        /// marks the line with "&gt;--" and false marks it with "&gt;&gt;&gt;".
        /// </summary>
        static void WriteToLog(bool type, string message, string filename, ConfigSettings config, bool alwaysLog = false)
        {
            string symbols = "";
            int ConfigItemsCount = 13;
            if (!File.Exists(Path.Combine(Application.StartupPath, config.configFilename)))
            {
                try
                {
                    File.AppendAllText(Path.Combine(Application.StartupPath, "log.txt"), "\r\n" + Application.StartupPath + "\\config.txt is not found ");
                }
                catch
                {
                }
                MessageBox.Show(Application.StartupPath + "\\config.txt is not found");
                Environment.Exit(0);
            }
            // This counts comma-separated fields, not lines. The ConfigSettings constructor
            // already throws for fewer than 13, so this check catches extra fields, such as those
            // caused by a comma inside a path.
            if (config.configSettings.Length != ConfigItemsCount)
            {
                try
                {
                    File.AppendAllText(Path.Combine(Application.StartupPath, "log.txt"), "\r\n" + "Invalid data : " + Application.StartupPath + "\\config.txt data. Expected to have " + ConfigItemsCount + " lines of settings. Please double check.");
                }
                catch
                {
                }
                MessageBox.Show("Invalid data : " + Application.StartupPath + "\\config.txt data. Expected to have " + ConfigItemsCount + " lines of settings. Please double check.");
                Environment.Exit(0);
            }
            string logName = Path.Combine(Application.StartupPath, "log.txt");
            String NowStr = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
            if (type == true)
            {
                symbols = ">--";
            }
            else
            {
                symbols = ">>>";
            }
            // "TRUE" or "2" in any letter case logs every line. Any other value, including "1",
            // writes only calls made with alwaysLog, which most warning and error calls in this
            // program pass.
            if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings.ToUpper() == "2" || alwaysLog == true)                       //  '2' Means always log but pop up only errors
            {
                if (!File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                {
                    try
                    {
                        // Close releases the handle returned by File.Create at once, so the append
                        // below can open the file.
                        File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                    }
                    catch (IOException e)
                    {
                        // Logged only when another program has created log.txt meanwhile;
                        // otherwise the call would come back here without end.
                        if (File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                            WriteToLog(false, "Creating log.txt Failed.", "", config, alwaysLog: false);
                        MessageBox.Show("Creating log.txt Failed." + e);
                    }

                }
                bool done = false;
                int i = 0;
                // The bracketed ThreadNumber is drawn once per ConfigSettings instance and is the
                // same on every line of one run.
                string stringToLog = NowStr + " UNZIP V011 [" + config.ThreadNumber + "]      " + symbols + message;
                string retrying = "";
                // Retries a failed append up to 10 times, 10 ms apart, so a log file that stays
                // locked does not hang the program.
                do
                {
                    try
                    {
                        File.AppendAllText(logName, ("\r\n" + stringToLog + retrying));
                        done = true;
                    }
                    catch
                    {
                        // The counter limits the attempts and sets the retry suffix on the line.
                        if (i < 10) // Set to 1 if we do not want to repeat (e.g. we do not want this fail-to-record-the-log event to constitute ana more important tempstopper.
                        {
                            i++;
                            // For example, after the third failure the next attempt writes the
                            // line with " (retrying to log #3)" appended.
                            retrying = " (retrying to log #" + i + ")";
                            Thread.Sleep(10);
                        }
                        else
                        {
                            done = true;
                        }
                    }
                }
                while (!done);
            }
        }

        /// <summary>
        /// Unpacks the zip at filename into
        /// StartupPath\TestExtract___Temp&lt;secondRandomNumber&gt; and returns whether extraction
        /// succeeded. An existing folder of that name is removed first, because ExtractToDirectory
        /// throws when a target file already exists. Extraction gets up to 12 attempts with
        /// waitingTime delays, and an error is logged after the last failure.
        /// </summary>
        private static bool extractFolders(String secondRandomNumber, String filename, ConfigSettings config)
        {
            bool extractSucceeded = false;
            String err_str = "";
            int extractCounter = 0;
            int extractCounterMax = 12;
            WriteToLog(true, "INFO: Entering extractFolders function", "", config);
            String zipPath = filename;
            WriteToLog(true, "INFO: ZipArchive Path:" + zipPath, "", config);
            String extractPath = Application.StartupPath + "\\TestExtract___Temp" + secondRandomNumber;
            WriteToLog(true, "INFO: extractPath:" + extractPath, "", config);
            if (Directory.Exists(extractPath))
            {
                permanentDeleteOrRecycleBin(true, extractPath, config);
            }
            // Repeats CreateDirectory with a 100 ms pause until Directory.Exists confirms the
            // folder.
            while (!Directory.Exists(extractPath))
            {
                Directory.CreateDirectory(extractPath);
                WriteToLog(true, "INFO: Created Directory Path:" + extractPath, "", config);
                Thread.Sleep(100);
            }
            WriteToLog(true, "INFO: About to extract the zip file:" + zipPath, "", config);
            WriteToLog(true, "INFO: extractPath:" + extractPath, "", config);
            WriteToLog(true, "INFO: zipPath Exist: " + File.Exists(zipPath) + " about to extract. please wait.....", "", config);
            // FileInfo.Length throws FileNotFoundException if the package is missing, before any
            // extraction attempt.
            var file_size = new System.IO.FileInfo(filename).Length;
            WriteToLog(true, "INFO: file_size: " + Convert.ToString(file_size), "", config);
            do
            {
                try
                {
                    WriteToLog(true, "INFO: ZIP SUCCESSFULLY EXTRACTED", "", config);
                    ZipFile.ExtractToDirectory(zipPath, extractPath);
                    extractSucceeded = true;
                }
                catch (Exception e)
                {
                    if (extractCounter < extractCounterMax)
                    {
                        int waitingTimeMS = waitingTime(extractCounter);
                        WriteToLog(false, "WARNING: Extracting failed for File: " + filename + " Trying again... Wait time: " + waitingTimeMS.ToString() + " ms / " + e.ToString(), "", config, alwaysLog: true);
                        Thread.Sleep(waitingTimeMS);
                    }
                    extractCounter += 1;
                    err_str = e.ToString();
                }
            } while ((extractSucceeded == false) && (extractCounter < extractCounterMax));
            if (extractCounter >= extractCounterMax)
            {
                WriteToLog(false, "ERROR: Extracting file :" + filename + " " + err_str, "", config, alwaysLog: true);
            }
            return extractSucceeded;
        }
        /// <summary>
        /// Copies sourceFile to destinationFile with an asynchronous stream copy; the source must
        /// exist, and the destination is created or overwritten. Because the method is async void,
        /// it returns to the caller at the first incomplete await, and exceptions are logged here
        /// rather than reaching the caller.
        /// </summary>
        async static void CopyFile(string sourceFile, string destinationFile, ConfigSettings config)
        {
            try
            {
                using (FileStream sourceStream = File.Open(sourceFile, FileMode.Open))
                {
                    using (FileStream destinationStream = File.Create(destinationFile))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                        WriteToLog(true, "INFO: copying: destinationStream: " + destinationStream, "", config);
                    }
                }
            }
            catch (IOException ioEx)
            {
                WriteToLog(false, "ERROR: An IOException occured during move, " + ioEx.Message, "", config);
            }
            catch (Exception ex)
            {
                WriteToLog(false, "ERROR: An exception occured during move, " + ex.Message, "", config);
            }
        }
        /// <summary>
        /// Does the same copy as CopyFile, then removes the source through
        /// permanentDeleteOrRecycleBin once both streams are closed; a failed copy skips the
        /// delete.
        /// </summary>
        async static void MoveFile(String sourceFile, String destinationFile, ConfigSettings config)
        {
            try {
                using (FileStream sourceStream = File.Open(sourceFile, FileMode.Open))
                {
                    using (FileStream destinationStream = File.Create(destinationFile))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                        WriteToLog(true, "INFO: moving: destinationStream: " + destinationStream, "",config);
                    }
                }
                permanentDeleteOrRecycleBin(false, sourceFile, config);

            }
            catch (IOException ioEx)
            {
                WriteToLog(false, "ERROR: An IOException occured during move, " + ioEx.Message, "",config);
            }
            catch (Exception ex)
            {
                WriteToLog(false, "ERROR: An exception occured during move, " + ex.Message, "",config);
            }
        }
        /// <summary>
        /// Prepares and launches the executable for one package. noPathFilename must contain '_':
        /// the part before it selects the executable, and the part after it, up to the first '.',
        /// names the temporary folder and the earlier local file. For "abc_42.zip" this deletes
        /// StartupPath\abc_42.&lt;WEB_APP_NAME&gt; if present, extracts into TestExtract___Temp42
        /// and starts &lt;WEB_APP_NAME&gt;_abc.exe. A name without '_' throws
        /// IndexOutOfRangeException at nameParts[1].
        /// </summary>
        static void ProcessFile(String file_name, String noPathFilename, ConfigSettings config, bool respectConfigSettings)
        {
            WriteToLog(true, "INFO: Now Inside ProcessFile()", "", config);
            String[] nameParts;
            String extension = "";
            String[] zipFileParts;
            String zipFileExtensionSlice;
            //file_name is a locally renamed zip 
            //noPathFilename is the original file name
            nameParts = noPathFilename.Split('_');
            extension = "";
            zipFileParts = nameParts[1].Split('.');
            zipFileExtensionSlice = zipFileParts[0];
            WriteToLog(true, "INFO: File: " + file_name, "", config);
            WriteToLog(true, "INFO: File Type: " + nameParts[0], "", config);
            extension = config.WEB_APP_NAMESettings;
            WriteToLog(true, "INFO: fileExtension: " + extension, "", config);
            WriteToLog(true, "INFO: checking if this file is existing: " + Application.StartupPath + "\\" + nameParts[0] + "_" + zipFileExtensionSlice + "." + extension, "", config);
            if (File.Exists(Application.StartupPath + "\\" + nameParts[0] + "_" + zipFileExtensionSlice + "." + extension))
            {
                permanentDeleteOrRecycleBin(false, Application.StartupPath + "\\" + nameParts[0] + "_" + zipFileExtensionSlice + "." + extension, config);
                // After removing the earlier file, waits DelayInMillisecondsSettings before
                // extracting.
                Thread.Sleep(config.DelayInMillisecondsSettings);
            }
            else
            {
                WriteToLog(true, "INFO: The file: " + Application.StartupPath + "\\" + nameParts[0] + "_" + zipFileExtensionSlice + "." + extension + " is not existing so nothing to delete", "", config);
            }
            bool extractSucceeded = extractFolders(zipFileExtensionSlice, file_name, config);
            // Rebuilds the 13 settings in the order the ConfigSettings constructor reads them, so
            // joining them with commas gives a string that the constructor can parse again; the
            // numbers are turned back into text by their ToString.
            ArrayList argumentList = new ArrayList();
            argumentList.Add(config.LANServerSettings);
            argumentList.Add(config.LabelPrinterSettings);
            argumentList.Add(config.OrangePaperBinSettings);
            argumentList.Add(config.DownloadPathSettings);
            argumentList.Add(config.LogFileSettings);
            argumentList.Add(config.DelayInMillisecondsSettings);
            argumentList.Add(config.WEB_APP_NAMESettings);
            argumentList.Add(config.SUMEX_DirSettings);
            argumentList.Add(config.LanguageSettings);
            argumentList.Add(config.DownloadLinkSettings);
            argumentList.Add(config.SpecialDelaySettings);
            argumentList.Add(config.EsrPrint_Shift_Down_mmSettings);
            argumentList.Add(config.EsrPrint_Shift_Right_mmSettings);
            WriteToLog(true, "INFO: extractSucceeded=" + Convert.ToString(extractSucceeded), "", config);
            if (extractSucceeded == true)
            {
                String myArguments;
                // Builds four quoted arguments separated by Defaults.argumentSeperator, for
                // example "TestExtract___Temp" "42" "<13 comma-separated settings>" "True".
                myArguments = "\"" + "TestExtract___Temp" + "\"" + Defaults.argumentSeperator + "\"" + zipFileExtensionSlice + "\"" + Defaults.argumentSeperator + "\"" + String.Join(",", argumentList.ToArray()) + "\"" + Defaults.argumentSeperator + "\"" + respectConfigSettings+ "\"";
                // The type argument is whether the executable exists, so a missing file is logged
                // with ">>>" instead of ">--".
                WriteToLog(File.Exists(Application.StartupPath + "\\" + config.WEB_APP_NAMESettings + "_" + nameParts[0] + ".exe"), "INFO: " + Application.StartupPath + "\\" + config.WEB_APP_NAMESettings + "_" + nameParts[0] + ".exe", "", config);
                try
                {
                    String softwarePath = Application.StartupPath+"\\" + config.WEB_APP_NAMESettings+"_"+ nameParts[0] + ".exe";
                    String softwareDirectory = Path.GetDirectoryName(Path.GetFullPath(softwarePath));
                    String startupDirectory = Path.GetFullPath(Application.StartupPath).TrimEnd('\\');
                    // Rejects a path whose resolved folder is not exactly the startup folder, for
                    // example when nameParts[0] contains "..\" or another separator. The
                    // ArgumentException goes to the catch below and is logged there.
                    if (softwareDirectory == null || !String.Equals(softwareDirectory.TrimEnd('\\'), startupDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("Executable path is outside the program folder: " + softwarePath);
                    }
                    Process SOFTWARE = new Process();
                    SOFTWARE.StartInfo.FileName = softwarePath;
                    SOFTWARE.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    SOFTWARE.StartInfo.Arguments = myArguments;
                    SOFTWARE.StartInfo.CreateNoWindow = true;
                    // Start does not wait for the process to exit, so it keeps running after
                    // ProcessFile returns.
                    SOFTWARE.Start();
                    WriteToLog(true, "STARTING: " + config.WEB_APP_NAMESettings +"_" + nameParts[0] + ".exe", "", config);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "FAILED: opening " + config.WEB_APP_NAMESettings + "_" + nameParts[0] + ".exe", "", config,alwaysLog:true);
                    WriteToLog(false, "ERROR: " + Convert.ToString( e), "", config,alwaysLog: true);
                }
            }
            else
            {
                // On failed extraction the user sees a message in LanguageSettings, the package is
                // deleted, and the process ends with exit code 0, so Main's later steps never run.
                WriteToLog(false, "ERROR: Trial unzipping did not succeed.", "", config);
                MessageBox.Show(TranslatedString(config.LanguageSettings,
                    "ERROR: Sorry, something went wrong with the click you just made" + " - or did you just log in from the main PC and the automatic backup didn't work ?" + " - Please try again.",
                    "FEHLER: Entschuldigung, etwas ging schief mit dem Klick, den Sie gerade gemacht haben" + " - oder haben Sie soeben vom Haupt-PC aus eingeloggt, und der automatische Backup ging nicht ?" + " - Bitte versuchen Sie es nochmals.",
                    "ERREUR : Désolé, quelque chose a mal tourné avec le clic que vous venez de faire" + " - ou vous venez de vous connecter depuis le PC principal et la sauvegarde automatique n'a pas fonctionné ?" + " - Veuillez réessayer.",
                    "ERRORE: Scusa, qualcosa è andato storto con il clic che hai appena fatto" + " - o hai semplicemente effettuato l'accesso dal PC principale e il backup automatico non ha funzionato?" + " - Per favore, riprovaci di nuovo.",
                    "ОШИБКА: Простите, что-то пошло не так с кликом, который вы только что сделали" + ", или вы просто вошли с главного компьютера и автоматическое резервное копирование не сработало?" + " - Пожалуйста, попробуйте еще раз."
                ));
                permanentDeleteOrRecycleBin(false, file_name, config);
                Environment.Exit(0);
            }
            // This is the last pause before control returns to Main, which then deletes the
            // package.
            Thread.Sleep(config.DelayInMillisecondsSettings);
        }

        /// <summary>
        /// Expects at least four arguments: args[1] is the package file name in
        /// DownloadPathSettings, args[2] the whole comma-separated settings string, and args[3]
        /// text that Convert.ToBoolean accepts ("True" or "False"); args[0] is not read.
        /// </summary>
        static void Main(string[] args)
        {
            var packageFileName = args[1];
            var read_config = args[2];
            bool respectConfigSettings = Convert.ToBoolean(args[3]);
            ConfigSettings ConfigSettingsObject = new ConfigSettings(read_config);
            // Throws KeyNotFoundException here, before any file work, when LanguageSettings is not
            // one of the five codes.
            TranslatedString(ConfigSettingsObject.LanguageSettings,
                "INFO:  Please minimize this program (this black window)," + " but do not close (quit) this program." + " Otherwise, your practice administration will also be limited: " + "\n*You will not be able to open the patient files." + "\n*You would not be able to write a letter concerning a patient." + "\n*You would no longer be able to print a KG label." + "\n*You would no longer be able to print or display an invoice on the screen." + "\n- Do not pin this program to the taskbar. ",
                "HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster)," + " aber schliessen (beenden) Sie dieses Programm nicht." + " Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:" + "\n*Sie könnten die Patientendossiers nicht mehr öffnen." + "\n*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben." + "\n*Sie könnten keine KG-Etikette mehr drucken." + "\n*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen." + "\n- Heften Sie dieses Programm nicht an der Taskleiste an. ",
                "INFO : Veuillez minimiser ce programme (cette fenêtre noire)," + " mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :" + "\n*Vous ne pourrez plus ouvrir les dossiers des patients." + "\n*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient." + "\n*Vous ne pourrez plus imprimer d'étiquette KG." + "\n*Vous ne pourrez plus imprimer ou afficher une facture à l'écran." + "\n- N'épinglez pas ce programme à la barre des tâches. ",
                "INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:" + "\n*Non sareste più in grado di aprire i file dei pazienti." + "\n*Non saresti in grado di scrivere una lettera riguardante un paziente." + "\n*Non sareste più in grado di stampare un'etichetta KG." + "\n*Non sarà più possibile stampare o visualizzare una fattura sullo schermo." + "\n- Non appuntate questo programma sulla barra delle applicazioni. ",
                "ИНФО: Пожалуйста, сверните эту программу (это черное окно)," + " но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:" + "\n*Вы больше не сможете открывать файлы пациентов." + "\n*Вы не сможете написать письмо, касающееся пациента." + "\n*Вы больше не сможете печатать этикетку KG." + "\n*Вы больше не сможете распечатать или отобразить счет-фактуру на экране." + "\n- Не закрепляйте эту программу на панели задач. ");

            // Path.Combine with one element returns that element, so fileFrom and fileTo are both
            // DownloadPath\packageFileName.
            String fileFrom = Path.Combine(new string[] { ConfigSettingsObject.DownloadPathSettings + "\\" + packageFileName });
            String[] packageNameParts = packageFileName.Split('_');
            String fileTo = Path.Combine(new string[] { fileFrom });
            // This is the first WriteToLog call, so the config.txt and field-count checks run here
            // and can end the process.
            WriteToLog(true, "SUCCEEDED: running " + ConfigSettingsObject.WEB_APP_NAMESettings + "_U.exe", "", ConfigSettingsObject);
            // packageFileName needs at least five '_'-separated parts; the first and the fifth
            // form the new name, so "a_b_c_d_e.zip" becomes "a_e.zip" in the download folder.
            string newFile = Path.Combine(ConfigSettingsObject.DownloadPathSettings, packageNameParts[0] + "_" + packageNameParts[4]);
            String noPathFilename = packageNameParts[0] + "_" + packageNameParts[4] ;
            // Removes a leftover file of the new name, because File.Move does not overwrite an
            // existing target.
            if (File.Exists(newFile))
            {
                permanentDeleteOrRecycleBin(false, newFile,ConfigSettingsObject);
            }
            try
            {
                File.Move(fileTo, newFile);
            }
            catch (Exception ex)
            {
                // On a failed rename, the package is processed under its downloaded name.
                WriteToLog(false, "ERROR: renaming:" + ex, "", ConfigSettingsObject,alwaysLog:true);
                newFile = fileTo;
            }
            ProcessFile(newFile, noPathFilename, ConfigSettingsObject, respectConfigSettings);
            // Removes the renamed package once ProcessFile returns, even though the launched
            // executable may still be running.
            permanentDeleteOrRecycleBin(false, newFile, ConfigSettingsObject);
            WriteToLog(true, "ENDING: "+ ConfigSettingsObject.WEB_APP_NAMESettings + "_U.exe", "", ConfigSettingsObject);
        }
    }
}
