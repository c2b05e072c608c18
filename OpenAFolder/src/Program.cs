/*
 * Opens a patient's folder on a network share in Windows Explorer, driven entirely by command-line
 * arguments. Main builds a ConfigSettings from a comma-separated argument and reads the patient
 * folder name from a tab-separated F file in an extract folder. It then finds share folders whose
 * names start with the same five characters, renames a mismatched one to the expected name, and
 * opens each one through triggerOpenFolder, which first closes Explorer windows already showing
 * that folder. WriteToLog appends timestamped lines to log.txt beside the executable when logging
 * is enabled, permanentDeleteOrRecycleBin removes the F file at the end, and TranslatedString
 * picks user-facing text by the configured language code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO.Compression;
using System.Media;
using Microsoft.VisualBasic.FileIO;
using System.Xml.Linq;

namespace OpenAFolder
{
    /// <summary>
    /// Holds the settings passed to the program as one comma-separated string, with each field
    /// taken by its fixed position.
    /// </summary>
    public class ConfigSettings
    {
        /// <summary>
        /// Only the presence of this file in the startup folder is checked, by
        /// permanentDeleteOrRecycleBin; its contents are not read here.
        /// </summary>
        public string configFilename = "config.txt";
        public string[] configSettings;
        public string LANServerSettings;
        public string LabelPrinterSettings;
        public string OrangePaperBinSettings;
        public string DownloadPathSettings;
        public string LogFileSettings;
        public int DelayInMillisecondsSettings;
        public string WEB_APP_NAMESettings;
        public string SUMEX_DirSettings;
        public string LanguageSettings;
        public string DownloadLinkSettings;
        public int SpecialDelaySettings;

        public double EsrPrint_Shift_Down_mmSettings;
        public double EsrPrint_Shift_Right_mmSettings;


        /// <summary>
        /// Needs at least 13 comma-separated fields (indices 0 to 12). Fewer fields throw
        /// IndexOutOfRangeException, and a non-numeric value at index 5, 10, 11 or 12 throws
        /// FormatException. Because the split is on commas, no field can itself contain a comma.
        /// For example, a string whose sixth field is "500" gives a delay of 500.
        /// </summary>
        public ConfigSettings(String configData)
        {
            configSettings = configData.Split(',');
            LANServerSettings = configSettings[0];
            LabelPrinterSettings = configSettings[1];
            OrangePaperBinSettings = configSettings[2];
            DownloadPathSettings = configSettings[3];
            LogFileSettings = configSettings[4];
            DelayInMillisecondsSettings = Convert.ToInt32(configSettings[5]);
            WEB_APP_NAMESettings = configSettings[6];
            SUMEX_DirSettings = configSettings[7];
            LanguageSettings = configSettings[8];
            DownloadLinkSettings = configSettings[9];
            SpecialDelaySettings = Convert.ToInt32(configSettings[10]);

            EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(configSettings[11]);  // eg: 0, 10, 40
            EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(configSettings[12]);  // eg: 0, 10, 40
        }
    }

    static class Program
    {
        /// <summary>
        /// Sends the item to the recycle bin only when the config file exists in the startup folder
        /// and logging is set to TRUE (any case) or 2. In every other case the item is deleted
        /// permanently.
        /// </summary>
        [STAThread]
        public static void permanentDeleteOrRecycleBin(bool isDirectory, String file, ConfigSettings config) 
        {
            //https://stackoverflow.com/questions/2685085/extremely-odd-bug-when-deleting-directories-files-in-c-sharp-yet-works-fine-in
            String config_fn = Path.Combine(Application.StartupPath, config.configFilename);
            if (File.Exists(config_fn))
            {
                // The recycle-bin path uses the Visual Basic FileSystem helpers, which can show
                // error dialogs; the permanent-delete path below raises plain exceptions to the
                // caller.
                if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings.ToUpper() == "2")
                {
                    if (isDirectory)
                        FileSystem.DeleteDirectory(file, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    else
                        FileSystem.DeleteFile(file, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                } else
                {
                    // Directory.Delete with true removes the whole tree, and File.Delete removes a
                    // single file.
                    if (isDirectory)
                        Directory.Delete(file, true);   // 2nd Parameter tells to delete sub-directories and files
                    else
                        File.Delete(file);
                }
            } else
            {
                if (isDirectory)
                    Directory.Delete(file, true);   // 2nd Parameter tells to delete sub-directories and files
                else
                    File.Delete(file);
            }
        }

        /// <summary>
        /// Looks up the text for the given language code, so the code must match "DE", "FR", "IT",
        /// "EN" or "RU" exactly. Lower case such as "de", or any other code, throws
        /// KeyNotFoundException.
        /// </summary>
        public static String TranslatedString(String Language, String EN, String DE, String FR, String IT, String RU)
        {
            var dictionary = new Dictionary<string, string>
            {
                { "DE", DE },
                { "FR", FR },
                { "IT", IT },
                { "EN", EN },
                { "RU", RU }
            };
            return dictionary[Language];
        }

        /// <summary>
        /// Appends one line to log.txt in the startup folder, and only when LogFileSettings is TRUE
        /// (any case) or exactly 2. A true type marks the entry with "&gt;--" and false with
        /// "&gt;&gt;&gt;"; callers use false for failures.
        /// </summary>
        private static void WriteToLog(bool type, String message, String filename, ConfigSettings config)
        {
            String markerType = "";
            String log_fn = Path.Combine(Application.StartupPath, "log.txt");
            // Times are logged to five fractional digits of a second, for example 05-03-2024
            // 14:07:09.12345.
            string formattedDateTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");

            if (type == true)
                markerType = ">--";
            else
                markerType = ">>>";
            if (filename == "")
                filename = "     ";

            if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings == "2")
            {
                // Creating the file first and closing the stream at once keeps the handle from
                // staying open, which would block the append below.
                if (!File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                    File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();

                bool done = false;
                int Attempts = 0;
                string finalString = formattedDateTime + " FOLDER V020       " + markerType + message;

                // The loop retries a failed append up to 10 times, 10 ms apart, so a log file that
                // stays locked does not hang the program.
                do
                {
                    try
                    {
                        // Each entry begins with a line break, so the log's first line stays
                        // empty. The retry count is written on the same line, for example "no. of
                        // tries:2" after two failed attempts.
                        File.AppendAllText(log_fn, "\r\n" + finalString + " no. of tries:" + Attempts);
                        done = true;
                    }
                    catch
                    {
                        // Attempts runs from 0 to 10, so there are at most 11 tries in all. After
                        // the last failure the entry is dropped without any error.
                        if (Attempts < 10)
                        {
                            Attempts++;
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                            done = true;
                    }

                } while (!done);
            }
        }

        /// <summary>
        /// Builds the archive name "F_" plus the number plus "." plus the web app name, for example
        /// F_123.app. Because Path.Combine gets a single part, the name stays relative to the
        /// current working directory, while the contents are extracted into the startup folder.
        /// </summary>
        private static void extractFolders(String secondRandomNumber, String WebappName, ConfigSettings config)
        {
            WriteToLog(true, "Entering extractFolders function", "", config);
            String zipFileName_for_folders = "F_" + secondRandomNumber + "." + WebappName;
            String zipPath_for_folders
            = Path.Combine(zipFileName_for_folders);
            WriteToLog(true, "ZipArchive Path:" + zipPath_for_folders, "", config);
            String startPath = Application.StartupPath;
            WriteToLog(true, "About to extract the zip file:" + zipFileName_for_folders, "", config);
            WriteToLog(true, "zipPath Exist: " + File.Exists(zipPath_for_folders), "", config);
            try
            {
                // ExtractToDirectory throws when a file it would write already exists in the
                // destination; that ends in the catch below.
                System.IO.Compression.ZipFile.ExtractToDirectory(zipPath_for_folders, startPath);
            }
            catch
            {
                WriteToLog(false, "ZIP EXTRACTED DID NOT SUCCEED", "", config); //VERY BAD
            }
            // The archive is deleted whether or not extraction succeeded.
            permanentDeleteOrRecycleBin(false, zipPath_for_folders, config);
        }

        /// <summary>
        /// getFilePath may be a full path, as produced by Directory.GetDirectories, or a bare
        /// folder name. Path.Combine returns a full path unchanged and prefixes a bare name with
        /// LANServerPath, so both forms open the same location.
        /// </summary>
        private static void triggerOpenFolder(String LANServerPath, String getFilePath, String patientID, ConfigSettings config)
        {

            // Close Explorer Windows that already show this patient folder
            SHDocVw.ShellWindows explorerWindowsCollection = new SHDocVw.ShellWindows();
            // ShellWindows enumerates the open shell browser windows, and each one whose location
            // name matches is closed before the folder is opened again.
            foreach (SHDocVw.InternetExplorer ie in explorerWindowsCollection)
            {
                String filename = Path.GetFileNameWithoutExtension(ie.FullName).ToLower();
                // The comparison is with the window's LocationName, the folder's display name, an
                // exact, case-sensitive string match against the folder name of the path passed in.
                if (ie.LocationName == Path.GetFileName(getFilePath))   // Patient ID and Windows Explorer Open Folder name
                {
                    ie.Quit();
                }
            }

            {
                // The folder path is handed to Process.Start so that the shell opens it in a
                // window. The patient ID is used only to tag log entries when this fails.
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(LANServerPath, getFilePath));
                startInfo.WindowStyle = ProcessWindowStyle.Maximized;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;

                try
                {
                    Process.Start(startInfo);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "Folder Not Opened", patientID, config);
                    WriteToLog(false, Convert.ToString(e), patientID, config);
                }
            }
        }

        /// <summary>
        /// Expects at least four arguments: the extract-folder prefix, a number appended to it, the
        /// comma-separated config string and a boolean text for Convert.ToBoolean. Missing
        /// arguments throw before anything is logged.
        /// </summary>
        static void Main(string[] args) 
        {
            String extractFolderPrefix = args[0];
            String secondRandomNumber = args[1];
            String configData = args[2];

            bool respectConfigSettings = Convert.ToBoolean(args[3]);
            ConfigSettings config = new ConfigSettings(configData);

            WriteToLog(true, "START OPEN FOLDER", "", config);
            WriteToLog(true, "Reading All Lines in Config", "", config);

            // The five texts are passed in the parameter order EN, DE, FR, IT, RU, so their order
            // here must follow TranslatedString's signature.
            String SleeperText = TranslatedString(config.LanguageSettings,
                "INFO:  Please minimize this program (this black window), but do not close (quit) this program. Otherwise, your practice administration will also be limited: " +
                    "\n*You will not be able to open the patient files." +
                    "\n*You would not be able to write a letter concerning a patient." +
                    "\n*You would no longer be able to print a KG label." +
                    "\n*You would no longer be able to print or display an invoice on the screen." +
                    "\n- Do not pin this program to the taskbar. ",
                "HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster), aber schliessen (beenden) Sie dieses Programm nicht. Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:" +
                    "\n*Sie könnten die Patientendossiers nicht mehr öffnen." +
                    "\n*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben." +
                    "\n*Sie könnten keine KG-Etikette mehr drucken." +
                    "\n*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen." +
                    "\n- Heften Sie dieses Programm nicht an der Taskleiste an. ",
                "INFO : Veuillez minimiser ce programme (cette fenêtre noire), mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :" +
                    "\n*Vous ne pourrez plus ouvrir les dossiers des patients." +
                    "\n*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient." +
                    "\n*Vous ne pourrez plus imprimer d'étiquette KG." +
                    "\n*Vous ne pourrez plus imprimer ou afficher une facture à l'écran." +
                    "\n- N'épinglez pas ce programme à la barre des tâches. ",
                "INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:" +
                    "\n*Non sareste più in grado di aprire i file dei pazienti." +
                    "\n*Non saresti in grado di scrivere una lettera riguardante un paziente." +
                    "\n*Non sareste più in grado di stampare un'etichetta KG." +
                    "\n*Non sarà più possibile stampare o visualizzare una fattura sullo schermo." +
                    "\n- Non appuntate questo programma sulla barra delle applicazioni. ",
                "ИНФО: Пожалуйста, сверните эту программу (это черное окно), но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:" +
                    "\n*Вы больше не сможете открывать файлы пациентов." +
                    "\n*Вы не сможете написать письмо, касающееся пациента." +
                    "\n*Вы больше не сможете печатать этикетку KG." +
                    "\n*Вы больше не сможете распечатать или отобразить счет-фактуру на экране." +
                    "\n- Не закрепляйте эту программу на панели задач. ");


            // Prints the notice to the console window.
            Console.WriteLine("\n" + SleeperText);
            WriteToLog(true, "secondRandomNumber: " + secondRandomNumber, "", config);

            // Get File Paths Info wih the Patient's folder name
            string extractFolder       // Location of the extracted package
                = extractFolderPrefix + secondRandomNumber;
            String specialFilePath   // The F file holding the patient folder name
                = extractFolder + "\\F." + config.WEB_APP_NAMESettings;
            WriteToLog(true, "filepath--->" + specialFilePath, "", config);
            // The first line of the F file is split on tabs, and its second field is the patient
            // folder name. For example, "x\t12345_Doe" gives the folder "12345_Doe" and, split on
            // underscores, the ID "12345" used to tag log lines.
            string[] filePathTexts = File.ReadAllLines(specialFilePath);
            string[] firstLine = filePathTexts[0].Split('\t');
            string[] keyID = firstLine[1].Split('_');
            WriteToLog(true, "Done reading All Lines in Config", "", config);

            // The handler is registered only after the F file has been read, so a failure while
            // reading it does not show this message. Later unhandled exceptions are logged, shown
            // in the configured language and end the process with exit code 0.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, arg) =>
            {
                WriteToLog(false, "Unhandled exception: " + arg.ExceptionObject, "", config);
                MessageBox.Show(TranslatedString(config.LanguageSettings,
                    "ERROR: Sorry, I can't open the patient folder right now. Please try again.",
                    "FEHLER: Entschuldigung, ich kann den Patientenordner gerade nicht öffnen. Bitte versuchen Sie nochmals.",
                    "ERREUR: Désolé, je ne peux pas ouvrir le dossier du patient pour l'instant. Veuillez réessayer.",
                    "ERRORE: Mi dispiace, non posso aprire la cartella del paziente in questo momento. Per favore, riprovaci di nuovo.",
                    "СПОС: Извините, я не могу открыть папку пациента прямо сейчас. Пожалуйста, попробуйте еще раз."));
                Environment.Exit(0);
                return;
            });


            WriteToLog(true, "File Path: " + specialFilePath, keyID[0], config);
            WriteToLog(true, "Reading filePathTexts", keyID[0], config);
            WriteToLog(true, "Trying to Open Patient's Folder", keyID[0], config);
            WriteToLog(true, "About to open a folder", keyID[0], config);
            // Matches share folders on the first five characters of the folder name: "12345_Doe"
            // searches for "12345*". A name shorter than five characters makes Remove throw.
            string[] MainDir = Directory.GetDirectories(config.LANServerSettings, firstLine[1].Remove(5) + "*");  // Network share folder as configured. It returns String list of all the dir.

            int FolderwithsamePatientID = 0;
            string PathOfSamePatientIDFolderName = "";
            WriteToLog(true, "getFilePath[1]" + firstLine[1], "", config);

            // Each match is counted, renamed to the exact name from the F file when it differs,
            // and then opened.
            foreach (string dir in MainDir)
            {
                WriteToLog(true, "foreach (string dir in MainDir): " + dir, "", config);
                FolderwithsamePatientID = FolderwithsamePatientID + 1;
                WriteToLog(true, "FolderwithsamePatientID: " + Convert.ToString(FolderwithsamePatientID) + dir, "", config);
                PathOfSamePatientIDFolderName = dir;
                WriteToLog(true, "PathOfSamePatientIDFolderName: " + PathOfSamePatientIDFolderName, "", config);

                string electedPath = dir;

                // A folder that already has the exact name is opened as it is. For example,
                // "12345_Smith" is renamed to "12345_Doe" when the F file names "12345_Doe".
                if (dir != Path.Combine(config.LANServerSettings, firstLine[1])) 
                {
                    try
                    {
                        Directory.Move(dir, Path.Combine(config.LANServerSettings, firstLine[1]));
                        // A renamed folder still counts, so a second match, which the rename
                        // leaves beside it, shows the duplicate warning.
                        electedPath = Path.Combine(config.LANServerSettings, firstLine[1]);
                        WriteToLog(true, "Moving....", "", config);
                    }
                    catch (IOException e)
                    {
                        // When the move fails, electedPath keeps the old name, so the folder is
                        // still opened under that name.
                        WriteToLog(false, "ERROR:" + Path.Combine(config.LANServerSettings, firstLine[1]) + e, "", config);
                    }
                }
                triggerOpenFolder(config.LANServerSettings, electedPath, keyID[0], config);
            }
            // More than one match shows the warning, which includes the five-character prefix.
            // DefaultDesktopOnly displays the box on the active desktop.
            if (FolderwithsamePatientID > 1)
            {
                MessageBox.Show(TranslatedString(config.LanguageSettings,
                    "WARNING: Did the patient get married and change his name ?: There are now unfortunately several folders with the patient number " + firstLine[1].Remove(5) + ". Please unite these folders.",
                    "WARNUNG: Hat der Patient geheiratet und seinen Namen geändert ?: Es gibt nun dummerweise mehrere Ordner mit der Patienten-Nummer " + firstLine[1].Remove(5) + ". Bitte vereinen Sie diese Ordner.",
                    "ERREUR: Le patient s'est-il marié et a-t-il changé de nom? : Il y a maintenant malheureusement plusieurs dossiers avec le numéro de patient " + firstLine[1].Remove(5) + ", veuillez réunir ces dossiers.",
                    "ATTENZIONE: Il paziente si è sposato e ha cambiato nome ?: Ora purtroppo ci sono diverse cartelle con il numero paziente " + firstLine[1].Remove(5) + ". Si prega di unire queste cartelle.",
                    "ПРЕДУПРЕЖДЕНИЕ: Пациент женился и сменил имя: К сожалению, теперь есть несколько папок с номером пациента " + firstLine[1].Remove(5) + ", пожалуйста, объедините эти папки."), // ru
                    "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else if (!Directory.Exists(Path.Combine(config.LANServerSettings, firstLine[1])))
            {
                Directory.CreateDirectory(Path.Combine(config.LANServerSettings, firstLine[1]));
                // A bare folder name is passed here, and triggerOpenFolder prefixes it with the
                // share path.
                triggerOpenFolder(config.LANServerSettings, firstLine[1], keyID[0], config);
            }


            WriteToLog(true, "Opened the Folder", keyID[0], config);
            try
            {
                // The F file is removed once the folder work is done. Only an IOException is
                // logged here; any other exception goes to the unhandled-exception handler above.
                permanentDeleteOrRecycleBin(false, specialFilePath, config);
                WriteToLog(true, "File Deleted", keyID[0], config);
                WriteToLog(true, "END OPEN FOLDER", keyID[0], config);
            }
            catch (IOException e)
            {
                WriteToLog(false, "File not deleted!" + e, keyID[0], config);
            }
        }
    }

}
