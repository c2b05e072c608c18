using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace FileDetector
{
    /// <summary>
    /// All logic lives in static members of this class. The static fields below and the
    /// ConfigSettings and Defaults members are the state the methods share, so the order in which
    /// Main calls things decides what each method sees.
    /// </summary>
    internal class Program
    {
        static bool exitSystem = false;
        /// <summary>
        /// Starts true and is set to false in two places, both about the paper bin:
        /// isConfigValueValid when checkPrinterTray reports "notFound", and
        /// getConfigValidationErrorMessage variant 6 when the bin list cannot be shown. Nothing
        /// sets it back, so once false it stays false for the run. validateConfigSettings then
        /// shows the paper-bin warning, callUnzipExe passes "False" as the last helper argument,
        /// and the unhandled-exception handler in Main picks its second message.
        /// </summary>
        static bool respectConfigSettings = true;

        #region Unmanaged
        // Declare the SetConsoleCtrlHandler function 
        // as external and receiving a delegate.
        [DllImport("Kernel32")]
        private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);

        // A delegate type to be used as the handler routine 
        // for SetConsoleCtrlHandler.
        private delegate bool EventHandler(CtrlType sig);

        // An enumerated type for the control messages
        // sent to the handler routine.
        private enum CtrlType
        {
            /// <summary>
            /// The numeric values must match the codes Windows passes to a console control handler,
            /// because the handler receives them as raw integers through the delegate;
            /// ExitDetectorHandler treats every one of them the same way.
            /// </summary>
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        /// <summary>
        /// Held in a static field so the delegate handed to SetConsoleCtrlHandler stays reachable
        /// for the life of the process. A delegate kept only in a local could be garbage-collected
        /// while Windows still holds a pointer to it, and the next Ctrl+C or window close would
        /// then call into freed memory.
        /// </summary>
        private static EventHandler _handler;

        /// <summary>
        /// Writes one key=value pair into a named section of an INI-style file, adding the section
        /// or key as needed; SettingThePrinter uses it for the .vpd files and does not look at the
        /// returned success flag.
        /// </summary>
        [DllImport("kernel32.dll")]
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private static extern bool WritePrivateProfileStringW([MarshalAs(UnmanagedType.LPWStr), In] string lpSecName, [MarshalAs(UnmanagedType.LPWStr), In] string lpKeyName, [MarshalAs(UnmanagedType.LPWStr), In] string lpString, [MarshalAs(UnmanagedType.LPWStr), In] string lpFileName);
        #endregion

        /// <summary>
        /// Wraps each installed printer name in double quotes and joins them with
        /// Environment.NewLine, so printers A and B yield "\"A\"\r\n\"B\"". With no printers
        /// installed the result is an empty string. isConfigValueValid embeds this list in the
        /// label-printer warning.
        /// </summary>
        public static string getInstalledPrinters()
        {
            var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
            var installedPrintersWithQuotes = installedPrinters.Select(name => ("\"" + name + "\"")).ToArray();
            var installedPrintersFormatted = String.Join(Environment.NewLine, installedPrintersWithQuotes);
            return (installedPrintersFormatted);
        }
        /// <summary>
        /// Compares the version in a downloaded file's name with this program's version before the
        /// caller hands the file on. A main-version mismatch always ends the process after deleting
        /// the file. A lower sub version ends it unless that sub version was already recorded, a
        /// higher sub version only informs, and equal versions only log.
        /// previouslyProcessedSubVersion is passed by ref from WebAppFileChecker, starts at -1
        /// there, and suppresses a repeat of the same newer-sub-version message.
        /// </summary>
        public static void checkFileVersion(string WEB_APP_NAMESettings, string fileDetectorMainVersion, ref int previouslyProcessedSubVersion, string fileDetectorSubVersion_, string Language, string file, string filenameWithoutPath, string DownloadLinkSetting, string DownloadPathSettings, int DelayInMillisecondsSettings)
        {

            // This program's own sub version, converted for the comparisons; the raw string is
            // kept for the texts shown to the user.
            int fileDetectorSubVersion = Convert.ToInt32(fileDetectorSubVersion_);
            // Example: "W_012_05_123456789_87654321.App" splits into W, 012, 05, 123456789 and
            // "87654321.App"; only fields 1 and 2 are read here.
            string[] brokenDownFilename = filenameWithoutPath.Split('_');
            // Convert.ToInt32 throws on non-digits, but WebAppFileChecker only calls this for
            // names that matched a regex requiring three digits in field 1 and two in field 2, so
            // "012" becomes 12 and "05" becomes 5.
            int med123FileMainVersion = Convert.ToInt32(brokenDownFilename[1]);
            int med123FileSubVersion = Convert.ToInt32(brokenDownFilename[2]);
            // Built from the raw name fields, so leading zeros stay: the example name gives
            // "012.05", and that text is what the messages show as the file's version.
            string fileDetectorFullVersion = brokenDownFilename[1] + "." + brokenDownFilename[2];
            WriteToLog(true, "previouslyProcessedSubVersion: " + previouslyProcessedSubVersion, "", false);
            WriteToLog(true, "filenameWithoutPath: " + filenameWithoutPath, "", false);
            WriteToLog(true, "med123FileMainVersion: " + med123FileMainVersion, "", false);
            WriteToLog(true, "med123FileSubVersion: " + med123FileSubVersion, "", false);
            WriteToLog(true, "fileDetectorMainVersion: " + Convert.ToInt32(fileDetectorMainVersion), "", false);
            WriteToLog(true, "fileDetectorSubVersion: " + fileDetectorSubVersion, "", false);
            // This program's version for display, e.g. main "12" and sub "3" give "12.3"; both
            // strings are used exactly as the caller supplies them from Defaults.
            string detectorVersion = fileDetectorMainVersion + "." + fileDetectorSubVersion_;
            // Main versions are compared as integers, so "012" and "12" count as equal. Any
            // difference takes this branch, which shows a message only in some cases but always
            // deletes the file and exits below.
            if (med123FileMainVersion != Convert.ToInt32(fileDetectorMainVersion))
            {
                if (med123FileMainVersion > Convert.ToInt32(fileDetectorMainVersion))
                {
                    // Only a newer main version in the file is guarded by the recorded sub
                    // version. When the guard fails no message is shown, but the file is still
                    // deleted and the process still ends.
                    if (previouslyProcessedSubVersion != med123FileSubVersion)
                    {
                        string errorMessage = TranslatedString(Language, "ERROR: These obsolete exe files (V" + detectorVersion + ") are no longer compatible with our web application. As a result, inside the web application you can still add consultations, but can neither open a patients folder, write a letter, print a medicament label, print a prescription, print a bill nor download the automatic backup. It seems you already downloaded the new Webapp.exe;  we recommend that you install now our improved exe files (V" + fileDetectorFullVersion + "), by double clicking Webapp.exe.", "FEHLER: Diese veralteten exe-Dateien (V" + detectorVersion + ") sind nicht mehr mit unserer Webanwendung kompatibel. Infolgedessen können Sie innerhalb der Webanwendung immer noch Konsultationen hinzufügen, aber weder einen Patientenordner öffnen, einen Brief schreiben, ein Arzneimitteletikett drucken, ein Rezept ausdrucken, eine Rechnung ausdrucken noch das automatische Backup herunterladen. Es scheint, dass Sie die neue Webapp.exe bereits heruntergeladen haben; wir empfehlen Ihnen, jetzt unsere verbesserten exe-Dateien (V" + fileDetectorFullVersion + ") zu installieren, indem Sie auf Webapp.exe doppelklicken.", "ERREUR : Ces fichiers exe obsolètes (V" + detectorVersion + ") ne sont plus compatibles avec notre application web. Par conséquent, à l'intérieur de l'application web, vous pouvez toujours ajouter des consultations, mais vous ne pouvez ni ouvrir un dossier de patient, ni écrire une lettre, ni imprimer une étiquette de médicament, ni imprimer une ordonnance, ni imprimer une facture, ni télécharger la sauvegarde automatique. Il semble que vous ayez déjà téléchargé le nouveau Webapp.exe ; nous vous recommandons d'installer maintenant nos fichiers exe améliorés (V" + fileDetectorFullVersion + "), en double cliquant sur Webapp.exe.", "ERRORE: Questi file exe obsoleti (V" + detectorVersion + ") non sono più compatibili con la nostra applicazione web. Di conseguenza, all'interno dell'applicazione web è ancora possibile aggiungere consulenze, ma non è possibile aprire una cartella pazienti, scrivere una lettera, stampare un'etichetta di medicinali, stampare una prescrizione medica, stampare una fattura o scaricare il backup automatico. Sembra che abbiate già scaricato il nuovo Webapp.exe; vi consigliamo di installare ora i nostri file exe migliorati (V" + fileDetectorFullVersion + "), facendo doppio clic su Webapp.exe.", "ОШИБКА: Эти устаревшие файлы exe (V" + detectorVersion + ") больше не совместимы с нашим веб-приложением. В результате, внутри веб-приложения вы все еще можете добавлять консультации, но не можете открыть папку с пациентами, написать письмо, распечатать этикетку с лекарствами, распечатать рецепт, распечатать счет или загрузить автоматическую резервную копию. Кажется, что Вы уже загрузили новый Webapp.exe; мы рекомендуем Вам установить сейчас наши улучшенные exe файлы (V" + fileDetectorFullVersion + "), дважды щелкнув Webapp.exe.");
                        WriteToLog(false, "Vellatro file Subversion is higher than filedetector subversion", "", true);
                        MessageBox.Show(errorMessage, " ", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                        WriteToLog(false, errorMessage, "", true);
                        previouslyProcessedSubVersion = med123FileSubVersion;
                    } 
                }
                else //<
                {
                    // Reached when the file's main version is lower than this program's; this
                    // message has no guard and appears for every such file.
                    string errorMessage = TranslatedString(Language, "ERROR: The current version of the webapplication expects " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". However, you have already installed a higher V"+detectorVersion+". This does not fit together, so please call the support because currently, inside the web application you can still add consultations, but can neither open a patients folder, write a letter, print a medicament label, print a prescription, print a bill, place a laboratory order nor download the automatic backup.", "FEHLER: Die aktuelle Version der Webanwendung erwartet " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Sie haben aber bereits eine höhere V"+detectorVersion+" installiert. Das passt nicht zusammen, also rufen Sie bitte den Support an, denn derzeit können Sie innerhalb der Webanwendung zwar noch Konsultationen hinzufügen, aber weder einen Patientenordner öffnen, einen Brief schreiben, ein Medikamentenetikett drucken, ein Rezept ausdrucken, eine Rechnung drucken, einen Laborauftrag erteilen noch das automatische Backup herunterladen.", "ERREUR: La version actuelle de l'application web attend " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Cependant, vous avez déjà installé une version supérieure V "+detectorVersion+". Cela ne va pas ensemble, veuillez donc appeler le support car actuellement, dans l'application web, vous pouvez toujours ajouter des consultations, mais vous ne pouvez ni ouvrir un dossier de patients, ni écrire une lettre, ni imprimer une étiquette de médicament, ni imprimer une ordonnance, ni imprimer une facture, ni passer une commande de laboratoire, ni télécharger la sauvegarde automatique.", "ERRORE: a versione corrente dell'applicazione web prevede " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Tuttavia, è già stata installata una versione superiore"+detectorVersion+". Questo non è compatibile, quindi si prega di chiamare l'assistenza perché attualmente, all'interno dell'applicazione web è ancora possibile aggiungere consultazioni, ma non è possibile né aprire una cartella di pazienti, né scrivere una lettera, né stampare un'etichetta di medicinali, né stampare una ricetta, né stampare una fattura, né effettuare un ordine di laboratorio, né scaricare il backup automatico.", "ОШИБКА:  Текущая версия веб-приложения ожидает " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Однако вы уже установили более высокую версию V"+detectorVersion+". Это не соответствует друг другу, поэтому, пожалуйста, позвоните в службу поддержки, потому что в настоящее время внутри веб-приложения вы все еще можете добавлять консультации, но не можете открыть папку пациентов, написать письмо, распечатать этикетку лекарства, распечатать рецепт, распечатать счет, разместить заказ лаборатории или загрузить автоматическое резервное копирование.");
                    MessageBox.Show(errorMessage, " ", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    WriteToLog(false, errorMessage, "", true);
                }
                // Whatever message was shown, a main-version mismatch removes the downloaded file
                // through permanentDeleteOrRecycleBin, which may send it to the recycle bin
                // depending on the LogFile setting. The path joins DownloadPathSettings and the
                // name with "/", which Windows accepts as a separator. A failed delete is logged
                // and does not stop the exit below.
                try //try to delete the file that has webapp extension
                {
                    WriteToLog(true, "trying to delete : " + file, "", false);
                    permanentDeleteOrRecycleBin(false, DownloadPathSettings + "/" + file);
                }
                catch (Exception ex)
                {
                    WriteToLog(false, "ERROR: trying to delete : " + file + " " + ex.ToString(), "", true);
                }

                Thread.Sleep(DelayInMillisecondsSettings);
                WriteToLog(true, "Deleted the non-matched files with webapp extension:" + file,"",false);
                // Ends the whole watcher, including the polling loop of WebAppFileChecker, after
                // waiting DelayInMillisecondsSettings; the caller never resumes, so a file with a
                // different main version is never handed to the helper.
                Environment.Exit(0);
            }
            else if (med123FileMainVersion == Convert.ToInt32(fileDetectorMainVersion) && med123FileSubVersion < fileDetectorSubVersion)
            {
                
                // previouslyProcessedSubVersion is never set in this branch, so the test depends
                // only on what the higher-sub branch recorded. When it passes, the message is
                // shown and the process exits without deleting the file; when it fails, the method
                // returns and the caller goes on to dispatch the file.
                if (previouslyProcessedSubVersion != med123FileSubVersion)
                {
                    WriteToLog(false, "Vellatro file Subversion is lower than filedetector subversion", "", true);
                    string errorMessage = TranslatedString(Language, "ERROR: The current version of the webapplication expects " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". However, you have already installed a higher V"+detectorVersion+". This does not fit together, so please call the support because currently, inside the web application you can still add consultations, but can neither open a patients folder, write a letter, print a medicament label, print a prescription, print a bill, place a laboratory order nor download the automatic backup.", "FEHLER: Die aktuelle Version der Webanwendung erwartet " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Sie haben aber bereits eine höhere V"+detectorVersion+" installiert. Das passt nicht zusammen, also rufen Sie bitte den Support an, denn derzeit können Sie innerhalb der Webanwendung zwar noch Konsultationen hinzufügen, aber weder einen Patientenordner öffnen, einen Brief schreiben, ein Medikamentenetikett drucken, ein Rezept ausdrucken, eine Rechnung drucken, einen Laborauftrag erteilen noch das automatische Backup herunterladen.", "ERREUR: La version actuelle de l'application web attend " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Cependant, vous avez déjà installé une version supérieure V "+detectorVersion+". Cela ne va pas ensemble, veuillez donc appeler le support car actuellement, dans l'application web, vous pouvez toujours ajouter des consultations, mais vous ne pouvez ni ouvrir un dossier de patients, ni écrire une lettre, ni imprimer une étiquette de médicament, ni imprimer une ordonnance, ni imprimer une facture, ni passer une commande de laboratoire, ni télécharger la sauvegarde automatique.", "ERRORE: a versione corrente dell'applicazione web prevede " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Tuttavia, è già stata installata una versione superiore"+detectorVersion+". Questo non è compatibile, quindi si prega di chiamare l'assistenza perché attualmente, all'interno dell'applicazione web è ancora possibile aggiungere consultazioni, ma non è possibile né aprire una cartella di pazienti, né scrivere una lettera, né stampare un'etichetta di medicinali, né stampare una ricetta, né stampare una fattura, né effettuare un ordine di laboratorio, né scaricare il backup automatico.", "ОШИБКА:  Текущая версия веб-приложения ожидает " + WEB_APP_NAMESettings +".exe V"+fileDetectorFullVersion+". Однако вы уже установили более высокую версию V"+detectorVersion+". Это не соответствует друг другу, поэтому, пожалуйста, позвоните в службу поддержки, потому что в настоящее время внутри веб-приложения вы все еще можете добавлять консультации, но не можете открыть папку пациентов, написать письмо, распечатать этикетку лекарства, распечатать рецепт, распечатать счет, разместить заказ лаборатории или загрузить автоматическое резервное копирование.");
                    MessageBox.Show(errorMessage, " ", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    WriteToLog(false, errorMessage, "", true);
                    Thread.Sleep(DelayInMillisecondsSettings);
                    Environment.Exit(0);
                }
            }
            else if (med123FileMainVersion == Convert.ToInt32(fileDetectorMainVersion) && med123FileSubVersion > fileDetectorSubVersion)
            {
                if (previouslyProcessedSubVersion != med123FileSubVersion)
                {
                    WriteToLog(false, "Vellatro file Subversion is higher than filedetector subversion", "", true);
                    string errorMessage = TranslatedString(Language, "INFO:  The exe programs (" + "V" + detectorVersion + ") installed in your PC work well together with the web application. However, an even better version (V" + fileDetectorFullVersion + ") is ready to be installed in your system. It seems you already downloaded the new Webapp.exe; now you need to install it, by double clicking Webapp.exe.", "HINWEIS: Die auf Ihrem PC installierten exe-Programme (V" + detectorVersion + ") arbeiten gut mit der Webanwendung zusammen. Eine noch bessere Version (V" + fileDetectorFullVersion + ") ist jedoch bereit, in Ihrem System installiert zu werden. Es scheint, dass Sie die neue Webapp.exe bereits heruntergeladen haben; nun müssen Sie sie installieren, indem Sie auf Webapp.exe doppelklicken.", "INFO :  Les programmes exe (" + "V" + detectorVersion + ") installés dans votre PC fonctionnent bien avec l'application web. Cependant, une version encore meilleure (V" + fileDetectorFullVersion + ") est prête à être installée dans votre système. Il semble que vous ayez déjà téléchargé le nouveau Webapp.exe ; vous devez maintenant l'installer, en double-cliquant sur Webapp.exe.", "INFO:  I programmi exe (V" + detectorVersion + ") installati nel vostro PC funzionano bene insieme all'applicazione web. Tuttavia, una versione ancora migliore (V" + fileDetectorFullVersion + ") è pronta per essere installata nel vostro sistema. Sembra che abbiate già scaricato il nuovo Webapp.exe; ora dovete installarlo, facendo doppio clic su Webapp.exe.", "ИНФО:  Программы exe (V" + detectorVersion + "), установленные на вашем компьютере, хорошо работают вместе с веб-приложением. Тем не менее, еще лучшая версия (V" + fileDetectorFullVersion + ") готова к установке в вашу систему. Похоже, что вы уже скачали новый Webapp.exe; теперь вам нужно установить его, дважды щелкнув Webapp.exe.");
                    MessageBox.Show(errorMessage, " ", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    WriteToLog(false, errorMessage, "", true);
                    // Recorded so that later files with the same newer sub version, for example
                    // every further download while the update is pending, do not raise the same
                    // box again; a file with yet another sub version shows it once more.
                    previouslyProcessedSubVersion = med123FileSubVersion;
                }
            }
            else
            {
                // Main and sub versions are equal; nothing but a log line is written, and the
                // caller continues.
                WriteToLog(true, "EXE is up-to-date", "", false);
            }

        }
        /// <summary>
        /// An empty name or "*" counts as present without asking Windows. Any other name must equal
        /// an installed printer after trimming and upper-casing both sides, so " zebra " matches
        /// "ZEBRA". A real name returns false when no printers are installed.
        /// </summary>
        public static bool checkPrinterExists(string printerName)
        {
            bool answer = true;
            if (printerName == "" || printerName == "*")
            {
                answer = true;
            }
            else
            {
                answer = PrinterSettings.InstalledPrinters.Cast<string>().Any(name => printerName.ToUpper().Trim() == name.ToUpper().Trim());
            }
            return (answer);
        }
        /// <summary>
        /// Any path whose length reaches Defaults.windowsPathNameLimit ends the process. The test
        /// uses "&lt;", so a length exactly equal to the limit already fails. The path appears
        /// twice in both the log entry and the box.
        /// </summary>
        public static void checkFullPathLength(string path)
        {
            if (path.Length < Defaults.windowsPathNameLimit)
            {
                WriteToLog(true, "The pathLength " + path + " is within the limit of Windows Path Length: " + path, "", false);
            }
            else
            {
                WriteToLog(false, "You can't exceed MAX_PATH value (259 characters for files, 248 for folders).  The pathLength " + path + "is outside the limit of Windows Path Length: " + path, "", true);
                MessageBox.Show("You can't exceed MAX_PATH value (259 characters for files, 248 for folders). The pathLength" + path + " is outside the limit of Windows Path Length: " + path);
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Checks three fixed settings, not the value being validated: the config file's full path
        /// under Application.StartupPath, DownloadLinkSettings, and the directory under which
        /// SettingThePrinter builds its .vpd paths. isConfigValueValid calls it for each of its
        /// three folder indexes, so the same checks can run three times, and the first overlong
        /// path ends the process.
        /// </summary>
        public static void verifyPathLength()
        {
            checkFullPathLength(Application.StartupPath + "\\" + ConfigSettings.configFilename);
            checkFullPathLength(ConfigSettings.DownloadLinkSettings);
            checkFullPathLength(ConfigSettings.SUMEX_DirSettings);
        }
        /// <summary>
        /// Logs and shows a translated message naming WEB_APP_NAME + "_" + exe, for example
        /// "App_F.exe" when exe is "F.exe", and then exits, so it never returns to checkExeFiles.
        /// </summary>
        public static void exeMissingPopUp(string exe)
        {
            WriteToLog(true, ConfigSettings.WEB_APP_NAMESettings + "_" + exe, "", false);
            string message = TranslatedString(ConfigSettings.LanguageSettings
            , "ERROR: The file "+ ConfigSettings.WEB_APP_NAMESettings + "_"+exe+" does not exist, in the LAN client folder."
            , "FEHLER: Die Datei "+ ConfigSettings.WEB_APP_NAMESettings + "_"+exe+" existiert nicht, im LAN-Client-Ordner."
            , "ERREUR: Le fichier "+ ConfigSettings.WEB_APP_NAMESettings + "_"+exe+" n'existe pas, dans le dossier client LAN."
            , "ERRORE: Il file "+ ConfigSettings.WEB_APP_NAMESettings + "_"+exe+" non esiste, nella cartella client LAN."
            , "ОШИБКА: Файл "+ ConfigSettings.WEB_APP_NAMESettings + "_"+exe+" не существует в клиентской папке LAN.");
            MessageBox.Show(message);
            WriteToLog(false, message, "", true);
            Environment.Exit(0);

        }
        /// <summary>
        /// Requires seven helper executables named WEB_APP_NAME plus "_F", "_W", "_B", "_E", "_U",
        /// "_O" or "_G" and ".exe", tested in that order. Because exeMissingPopUp exits, only the
        /// first missing one is reported. The "_U" helper is the one callUnzipExe later starts from
        /// Application.StartupPath.
        /// </summary>
        public static void checkExeFiles()
        {
            WriteToLog(true, "Number of config lines: " + ConfigSettings.configFile.ToList().Count(), "", false);
            WriteToLog(true, "Language: " + ConfigSettings.Language, "", false);
            // The names carry no folder, so File.Exists resolves them against the process's
            // current working directory, which matches the program folder only if the process was
            // started with that working directory.
            if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_F.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_F.exe is missing ", "", true);
                exeMissingPopUp("F.exe");

            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_W.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_W.exe is missing ", "", true);
                exeMissingPopUp("W.exe");
            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_B.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_B.exe is missing ", "", true);
                exeMissingPopUp("B.exe");
            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_E.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_E.exe is missing ", "", true);
                exeMissingPopUp("E.exe");
            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_U.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_U.exe is missing ", "", true);
                exeMissingPopUp("U.exe");
            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_O.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_O.exe is missing ", "", true);
                exeMissingPopUp("O.exe");
            }
            else if (!File.Exists(ConfigSettings.WEB_APP_NAMESettings + "_G.exe"))
            {
                WriteToLog(false, ConfigSettings.WEB_APP_NAMESettings + "_G.exe is missing ", "", true);
                exeMissingPopUp("G.exe");
            }
            WriteToLog(true, "Done Checking the exe files: ", "", false);
        }
        /// <summary>
        /// Logs, shows a translated message saying the given line of the config file must start
        /// with configLineSetting followed by a tab and the value, then exits. The line argument is
        /// inserted into the text as given, and errormsg only goes to the log.
        /// </summary>
        public static void checkSyntaxErrorMessagePopup(string line, string configLineSetting, String Language, string errormsg)
        {
            WriteToLog(false, line + " line of " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " must start with the word \"" + configLineSetting + "\", followed by a TAB and then the value." + errormsg, "", true);
            
            
            MessageBox.Show(TranslatedString(Language, "ERROR: The " + line + "  line of  " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " must begin with the word \"" + configLineSetting + "\", followed by <TAB> (not spaces) and then by the value.", "FEHLER: Die " + line + " Zeile von  " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " muss mit dem Wort \"" + configLineSetting + "\" beginnen, gefolgt von  <TAB> (nicht etwa Leerzeichen) und dann vom Wert.", "ERREUR: La " + line + " ligne de  " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " doit commencer par le mot \"" + configLineSetting + "\", suivi de <TAB> (sans espaces) puis de la valeur.", "ERRORE: La " + line + " riga di  " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " deve iniziare con la parola \"" + configLineSetting + "\", seguita da <TAB> (non spazi) e poi dal valore.", "ОШИБКА: " + line + " строка  " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " должна начинаться со слова \"" + configLineSetting + "\", за которым следует <TAB> (не пробелы) и затем значение."));
            Environment.Exit(0);
        }
        /// <summary>
        /// Builds the translated text for a rejected config entry and returns it; the callers in
        /// validateConfigSettings show it. messageType "A" means a wrong label, "B" an invalid
        /// value with variant (from getMessageVariant) choosing the wording, and "C" a line that
        /// failed the format regex. An unknown type or variant returns "". Variant 6 does more than
        /// build text: it queries the default printer's trays and may clear respectConfigSettings.
        /// </summary>
        public static string getConfigValidationErrorMessage(string Language, string messageType, int variant, string userInput, string labelName, int lineNumber)
        {
            string errormsg = "";
            lineNumber++;
            WriteToLog(true, "now inside getConfigValidationErrorMessage()", "", false);
            WriteToLog(true, "messageType:" + messageType, "", false);
            WriteToLog(true, "variant:" + variant, "", false);
            WriteToLog(true, "userInput:" + userInput, "", false);
            WriteToLog(true, "labelName:" + labelName, "", false);
            WriteToLog(true, "lineNumber:" + lineNumber, "", false);
            switch (messageType)
            {
                // Here userInput is the text before the first tab of the line, and labelName is
                // the label expected at this index.
                case "A":
                    
                    WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + " ERROR: The line " + lineNumber + " of the " + ConfigSettings.configFilename + " begins with " + userInput + ". However it must begin with the word " + labelName + ".", "", true);
                     errormsg = TranslatedString(Language, "ERROR: The line " + lineNumber + " of the " + ConfigSettings.configFilename + " begins with " + userInput + ". However it must begin with the word " + labelName + "."
                        , "FEHLER: Die Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " beginnt mit " + userInput + ". Sie muss jedoch mit dem Wort " + labelName + " beginnen."
                        , "ERREUR : La ligne " + lineNumber + " du " + ConfigSettings.configFilename + " commence par " + userInput + ". Cependant, elle doit commencer par le mot " + labelName + "."
                        , "ERRORE: La riga " + lineNumber + " del " + ConfigSettings.configFilename + " inizia con " + userInput + ". Tuttavia deve iniziare con la parola " + labelName + "."
                        , "ОШИБКА: Строка " + lineNumber + "  в файле " + ConfigSettings.configFilename + " начинается с " + userInput + ". Однако она должна начинаться со слова " + labelName + ".");

                    break;
                // The limits quoted in variants 1 and 5 come from the same Defaults members that
                // isConfigValueValid checks against, so the texts name the ranges actually
                // enforced.
                case "B":
                    switch (variant)
                    {
                        case 1:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + ":1 ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value must be a positive whole number (not decimal) between " + Defaults.delayMinLimit + " to " + Defaults.delayMaxLimit + ".", "", true);
                            errormsg = TranslatedString(Language, "ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value must be a positive whole number (not decimal) between " + Defaults.delayMinLimit + " to " + Defaults.delayMaxLimit + "."
                                , "FEHLER: Der Wert der Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " lautet " + userInput + ". Der Wert muss eine positive ganze Zahl (nicht dezimal) zwischen " + Defaults.delayMinLimit + " und " + Defaults.delayMaxLimit + " sein."
                                , "ERREUR : La valeur de la ligne  " + lineNumber + " du " + ConfigSettings.configFilename + " est  " + userInput + ". La valeur doit être un nombre entier positif (pas décimal) entre " + Defaults.delayMinLimit + " et " + Defaults.delayMaxLimit + ". "
                                , "ERRORE: Il valore della riga " + lineNumber + " del " + ConfigSettings.configFilename + " è " + userInput + ". Il valore deve essere un numero intero positivo (non decimale) tra " + Defaults.delayMinLimit + " e " + Defaults.delayMaxLimit + "."
                                , "ОШИБКА: значение строки " + lineNumber + " в " + ConfigSettings.configFilename + " равно " + userInput + ". Значение должно быть целым положительным числом (не десятичным) между " + Defaults.delayMinLimit + " и " + Defaults.delayMaxLimit + ".");
                            break;
                        case 2:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + " .2 ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value must be either \"TRUE\" or \"FALSE\" (UPPERCASE).", "", true);
                            errormsg = TranslatedString(Language, "ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value must be either \"TRUE\" or \"FALSE\" (UPPERCASE)."
                                , "FEHLER: Der Wert der Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " ist " + userInput + ". Der Wert muss entweder \"TRUE\" oder \"FALSE\" (UPPERCASE) sein."
                                , "ERREUR : La valeur de la ligne " + lineNumber + " du " + ConfigSettings.configFilename + " est " + userInput + ". La valeur doit être soit \"TRUE\" soit \"FALSE\" (en majuscules)."
                                , "B.3. ERRORE: Il valore della riga " + lineNumber + " del " + ConfigSettings.configFilename + " è " + userInput + ". Il valore deve essere \"TRUE\" o \"FALSE\" (MAIUSCOLO)."
                                , "ОШИБКА: Значение строки " + lineNumber + " в конфигурационном тексте - " + userInput + ". Значение должно быть либо \"TRUE\", либо \"FALSE\" (UPPERCASE).");
                            break;
                        case 3:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + " .3 ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The path you specified does not exist.", "", true);
                            errormsg = TranslatedString(Language, "ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The path you specified does not exist."
                                , "FEHLER: Der Wert der Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " lautet " + userInput + ". Der von Ihnen angegebene Pfad existiert nicht."
                                , "ERREUR : La valeur de la ligne " + lineNumber + " du " + ConfigSettings.configFilename + " est " + userInput + ". Le chemin que vous avez spécifié n'existe pas."
                                , "ERRORE: Il valore della riga " + lineNumber + " del " + ConfigSettings.configFilename + " è " + userInput + ". Il percorso specificato non esiste."
                                , "ОШИБКА: Значение строки " + lineNumber + " в файле " + ConfigSettings.configFilename + " - " + userInput + ". Указанный вами путь не существует.");

                            break;
                        case 4:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + " .4 ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value should be either \"EN\", \"DE\", \"IT\", \"FR\", or \"RU\"", "", true);
                            errormsg = TranslatedString(Language, "ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value should be either \"EN\", \"DE\", \"IT\", \"FR\", or \"RU\"."
                                , "FEHLER: Der Wert der Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " lautet " + userInput + ". Der Wert sollte entweder \"EN\", \"DE\", \"IT\", \"FR\" oder \"RU\" sein."
                                , "ERREUR : La valeur de la ligne " + lineNumber + " du " + ConfigSettings.configFilename + " est " + userInput + ". La valeur doit être soit \"EN\", \"DE\", \"IT\", \"FR\", ou \"RU\"."
                                , "ERRORE: Il valore della riga " + lineNumber + " del " + ConfigSettings.configFilename + " è " + userInput + ". Il valore dovrebbe essere \"EN\", \"DE\", \"IT\", \"FR\" o \"RU\"."
                                , "ОШИБКА: Значение строки " + lineNumber + " в файле " + ConfigSettings.configFilename + " - " + userInput + ". Значение должно быть либо \"EN\", либо \"DE\", либо \"IT\", либо \"FR\", либо \"RU\".");

                            break;
                        case 5:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType + " .5ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value should be a positive/negative whole number or a positive/negative decimal (not words) between " + Defaults.shiftMinLimit + " mm to  " + Defaults.shiftMaxLimit + " mm.", "", true);
                            errormsg = TranslatedString(Language, "ERROR: The value of line " + lineNumber + " of the " + ConfigSettings.configFilename + " is " + userInput + ". The value should be a positive/negative whole number or a positive/negative decimal (not words) between " + Defaults.shiftMinLimit + " mm to  " + Defaults.shiftMaxLimit + " mm."
                                , "FEHLER: Der Wert der Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " ist " + userInput + ". Der Wert sollte eine positive/negative ganze Zahl oder eine positive/negative Dezimalzahl (nicht Worte) zwischen " + Defaults.shiftMinLimit + " mm und " + Defaults.shiftMaxLimit + " mm sein."
                                , "ERREUR : La valeur de la ligne " + lineNumber + " du " + ConfigSettings.configFilename + " est " + userInput + ". La valeur doit être un nombre entier positif/négatif ou une décimale positive/négative (pas des mots) entre " + Defaults.shiftMinLimit + " mm et " + Defaults.shiftMaxLimit + " mm."
                                , "ERRORE: Il valore della riga " + lineNumber + " del " + ConfigSettings.configFilename + " è " + userInput + ". Il valore dovrebbe essere un numero intero positivo/negativo o un decimale positivo/negativo (non parole) tra " + Defaults.shiftMinLimit + " mm e " + Defaults.shiftMaxLimit + " mm."
                                , "Значение строки " + lineNumber + " в конфигурационном файле " + ConfigSettings.configFilename + " - " + userInput + ". Значение должно быть целым положительным/отрицательным числом или положительным/отрицательным десятичным (не слова) между " + Defaults.shiftMinLimit + " мм и " + Defaults.shiftMaxLimit + " мм.");

                            break;
                        case 6:
                            WriteToLog(false, "getConfigValidationErrorMessage():" + messageType, "", true);
                            // Variant 6 asks checkPrinterTray for the default printer's trays with
                            // names, so an unmatched bin comes back as "notFound" followed by a
                            // newline and each quoted tray name.
                            ArrayList printerTrays = new ArrayList();
                            PrintDocument docToPrintDouble = new PrintDocument();
                            DefaultPrinterSettings defaultPrinterSettings = new DefaultPrinterSettings();
                            int WindowsKind = docToPrintDouble.DefaultPageSettings.PaperSource.RawKind;
                            string printerTray = WindowsKind.ToString();
                            string matchPrinterTray = checkPrinterTray(ConfigSettings.OrangePaperBinSettings, ref printerTrays, true); // true means also get the names
                            string printerTrayNames = "";
                            // Results shorter than 8 characters, such as a tray number, take the
                            // not-found path below, as does any longer result when the setting
                            // differs from Defaults.patternToShowPrinterTrayName.
                            if(matchPrinterTray.Length >= 8)
                                {
                                string displayedString = matchPrinterTray.Substring(0, 8);
                                if (ConfigSettings.OrangePaperBinSettings == Defaults.patternToShowPrinterTrayName)
                                {
                                    // Removing 9 characters drops "notFound" and the newline after
                                    // it. For trays "Tray 1" and "Manual" the remainder is "\"Tray
                                    // 1\"\n\"Manual\"", which becomes the list message.
                                    // respectConfigSettings is left unchanged on this path.
                                    printerTrayNames = (matchPrinterTray.Remove(0, 9));
                                    errormsg = showPopUpOfAllAvailablePaperBin(Language, printerTrayNames);
                                }
                                else
                                {
                                    // Any other configured bin gets the not-found warning and
                                    // clears respectConfigSettings.
                                    errormsg = showPopUpOfNotFoundPaperBin(Language, lineNumber, ConfigSettings.OrangePaperBinSettings);
                                    respectConfigSettings = false;
                                }
                            } else
                            {
                                errormsg = showPopUpOfNotFoundPaperBin(Language, lineNumber, ConfigSettings.OrangePaperBinSettings);
                                respectConfigSettings = false;
                            }
                            // printerTrayNames stays empty unless the list path above ran, so on
                            // the not-found paths this entry ends with an empty list.
                            WriteToLog(false, "ERROR: The line " + lineNumber + " of the " + ConfigSettings.configFilename + " has a wrong format. In " + ConfigSettings.configFilename + " you currently have OrangePaperBin set to '" + ConfigSettings.OrangePaperBinSettings + "', and this paper bin does not exist. Please either choose an empty string, or one of the following values:\n" + printerTrayNames, "", true);

                            break;
                        // Variant 0 belongs to indexes 1, 6 and 9 in getMessageVariant and yields
                        // an empty message.
                        default:
                            errormsg = "";
                            WriteToLog(true, "no message intended()", "", false);
                            break;
                    }
                    break;
                // A "C" message is built from labelName and the line number only; userInput
                // appears in the detail log above but not in the text.
                case "C":
                    WriteToLog(false, "getConfigValidationErrorMessage():" + messageType, "", false);
                     errormsg = TranslatedString(Language, "ERROR: The line " + lineNumber + " of the " + ConfigSettings.configFilename + " has a wrong format. It must begin with the word " + labelName + ", followed by <TAB> (not spaces) and then followed by the value (in double quotes)."
                        , "FEHLER: Die Zeile " + lineNumber + " der " + ConfigSettings.configFilename + " hat ein falsches Format. Sie muss mit dem Wort " + labelName + " beginnen, gefolgt von <TAB> (keine Leerzeichen) und dann gefolgt vom Wert (in doppelten Anführungszeichen)."
                        , "ERREUR : La ligne " + lineNumber + " du " + ConfigSettings.configFilename + " a un format incorrect. Elle doit commencer par le mot " + labelName + ", suivi de <TAB> (pas d'espaces) et ensuite suivi de la valeur (entre guillemets)."
                        , "ERRORE: La riga " + lineNumber + " del " + ConfigSettings.configFilename + " ha un formato sbagliato. Deve iniziare con la parola " + labelName + ", seguita da <TAB> (non spazi) e poi seguita dal valore (tra virgolette doppie)."
                        , "ОШИБКА: Строка " + lineNumber + " в файле " + ConfigSettings.configFilename + " имеет неправильный формат. Она должна начинаться со слова " + labelName + ", за которым следует <TAB> (не пробелы), а затем значение (в двойных кавычках).");

                    WriteToLog(false, "ERROR: The line " + lineNumber + " of the " + ConfigSettings.configFilename + " has a wrong format. It must begin with the word " + labelName + ", followed by <TAB> (not spaces) and then followed by the value (in double quotes).", "", true);
                    break;
                default:
                    WriteToLog(true, " out of bounce fo messageType!!!", "", false);
                    break;
            }
            return errormsg;
        }
        /// <summary>
        /// Checks one config value by its zero-based index and returns whether it is acceptable;
        /// validateConfigSettings ends the process on false for every index except 1. Several cases
        /// do more than check: index 1 may show a printer warning, indexes 0, 3 and 7 can end the
        /// process through verifyPathLength, and index 2 writes printer data into the .vpd files.
        /// Indexes 1, 2, 6 and 9 always return true.
        /// </summary>
        public static bool isConfigValueValid(string inputValue, int lineNumber)
        {
            WriteToLog(true, "Now inside isConfigValueValid()", "", false);
            WriteToLog(true, "inputValue" + inputValue, "", false);
            WriteToLog(true, "lineNumber" + lineNumber, "", false);

            bool answer = false;
            switch (lineNumber)
            {
                // This check reads ConfigSettings.LabelPrinterSettings rather than inputValue. A
                // missing printer only warns that labels cannot print; the entry still counts as
                // valid.
                case 1: //check the printer exist? else, warn `the label printer was not found...`

                    // "" and "*" pass checkPrinterExists without any lookup, so these settings
                    // never raise the warning.
                    bool printerExists = checkPrinterExists(ConfigSettings.LabelPrinterSettings);
                    if (!printerExists)
                    {
                        string listOfInstalledPrinters = getInstalledPrinters();
                        string message = TranslatedString(ConfigSettings.LanguageSettings
                            , "WARNING: Your label printer ''" + ConfigSettings.LabelPrinterSettings + "'' was not found in Windows." +
                            "\nLabels will therefore not be printed. " +
                            "\n\nList of installed Printers in your computer:\n\n" +
                            listOfInstalledPrinters +

                            "\n\nPossible causes:\n" +
                            "* Your label printer is not yet installed (or got uninstalled).\nWhether your label printer is plugged into the PC or not and whether your printer is switched ON or OFF is both irrelevant.\n" +
                            "* Always plug your label printer into the same USB connector on your PC. Otherwise it may happen that it gets a new name (not the name as specified in Config.txt), and therefore is not found.\n" +
                            "\nOnce you have eliminated the cause, you must restart the " + ConfigSettings.WEB_APP_NAMESettings +".exe program (with the black and white icon).",

                            "WARNUNG:  Ihr Etikettendrucker ''" + ConfigSettings.LabelPrinterSettings + "'' wurde in Windows nicht gefunden." +
                            "\nDie Etiketten werden daher nicht gedruckt. " +
                            "\n\nListe der installierten Drucker auf Ihrem Computer:\n\n" + listOfInstalledPrinters +
                            "\n\nMögliche Ursachen:\n* Ihr Etikettendrucker ist noch nicht installiert (oder wurde deinstalliert).\nEs ist unerheblich, ob Ihr Etikettendrucker an den PC angeschlossen ist oder nicht und ob Ihr Drucker ein- oder ausgeschaltet ist.\n" +
                            "* Stecken Sie Ihren Etikettendrucker immer im selben USB-Stecker Ihres PCs ein. Sonst kann es passieren, dass er einen neuen Namen erhält (nicht den Namen wie in Config.txt angegeben), und daher nicht gefunden wird.\n" +
                            "\nHaben Sie die Ursache behoben, müssen Sie das Programm " + ConfigSettings.WEB_APP_NAMESettings +".exe (mit dem schwarz-weissen Icon) neu starten.",

                            "ATTENTION : Votre imprimante d'étiquettes n'a pas été trouvée." +
                            "\nLes étiquettes ne sont donc pas créées." +
                            "\n\nListe des imprimantes installées sur votre ordinateur :\n\n" + listOfInstalledPrinters +
                            "\n\nCauses possibles :\n* l'imprimante d'étiquettes est éteinte, n'est pas branchée sur le PC ou n'est pas encore installée.\n    Peut-être que vous n'êtes pas dans votre cabinet avec votre ordinateur portable et qu'en déplacement ou à la maison, vous n'avez pas d'imprimante d'étiquettes.\n" +
                            "* Branchez toujours votre imprimante d'étiquettes dans le même connecteur USB de votre PC. Sinon, il peut arriver qu'elle reçoive un nouveau nom (pas le nom indiqué dans Config.txt) et qu'elle ne soit donc pas trouvée." +
                            "\nUne fois que vous avez éliminé la cause, vous devez redémarrer le programme " + ConfigSettings.WEB_APP_NAMESettings +".exe (avec l'icône noire et blanche).",
                            "ATTENZIONE: La tua stampante di etichette non è stata trovata." +
                            "\nLe etichette non vengono quindi create." +
                            "\n\nElenco delle stampanti installate nel computer:\n\n" + listOfInstalledPrinters +
                            "\n\nPossibili cause:\n* La stampante per etichette è spenta, non è collegata al PC o non è installata affatto.\n    Forse non siete nel vostro studio con il vostro computer portatile al momento, e in viaggio o a casa non avete una stampante di etichette.\n" +
                            "* Collegare sempre la stampante di etichette allo stesso connettore USB del PC. Altrimenti, potrebbe essere dato un nuovo nome (non quello dato in Config.txt) e quindi non essere trovato." +
                            "\nUna volta eliminata la causa, dovete riavviare il programma " + ConfigSettings.WEB_APP_NAMESettings +".exe (con l'icona bianca e nera).",
                            "Внимание: Ваш принтер этикеток не найден.\nПоэтому ярлыки не создаются.\nСписок установленных на компьютере принтеров:\n\n" + listOfInstalledPrinters +
                            "\n\nВозможные причины:\n* принтер этикеток выключен, не подключен к компьютеру или вообще не установлен.\n    Возможно, в данный момент вы не находитесь в своей практике с ноутбуком, а в дороге или дома у вас нет принтера этикеток.\n" +
                            "* Всегда подключайте принтер этикеток к одному и тому же разъему USB на компьютере. В противном случае ему может быть присвоено новое имя (не то, которое указано в Config.txt), и поэтому он не будет найден." +
                            "\nПосле устранения причины необходимо перезапустить программу " + ConfigSettings.WEB_APP_NAMESettings +".exe (с черно-белым значком).");
                        MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        WriteToLog(false, message, "", true);
                    }
                    // Set whether or not the printer exists, so index 1 never fails validation.
                    answer = true;
                    break;
                // Integer delays: the value must parse as an int and lie within
                // Defaults.delayMinLimit and Defaults.delayMaxLimit inclusive, both converted to
                // int first. "1.5", "abc" or a number beyond the int range fail the parse; a whole
                // number outside the limits fails the range test.
                case 5: case 10: case 13:// check if positive whole number. YES -> answer=TRUE, NO-> answer=FALSE + warning
                    int N;
                    bool isNumber = int.TryParse(inputValue, out N);
                    if (isNumber)
                    {
                        if (Convert.ToInt32(inputValue) >= Convert.ToInt32(Defaults.delayMinLimit) && Convert.ToInt32(inputValue) <= Convert.ToInt32(Defaults.delayMaxLimit))
                        {
                            WriteToLog(true, "validation for delays:TRUE", "", false);
                            answer = true;
                        }
                        else
                        {
                            WriteToLog(true, "validation for delays:FALSE", "", true);
                            answer = false;
                        }
                    }
                    else
                    {
                        WriteToLog(false, "validation for delays:FALSE", "", true);
                        answer = false;
                    }

                    break;
                case 4:// check if true/false :  no -> error + warning yes  -> answer = true
                    // Case-sensitive exact match against five strings: "TRUE", "FALSE", "0", "1"
                    // and "2"; "true" or " TRUE" is rejected. These are the values WriteToLog and
                    // permanentDeleteOrRecycleBin later interpret.
                    if (inputValue == "TRUE" || inputValue == "FALSE" || inputValue == "0" || inputValue == "1" || inputValue == "2")
                    {
                        WriteToLog(true, "validation for boolean:TRUE", "", false);
                        answer = true;
                    }
                    else
                    {
                        WriteToLog(true, "validation for boolean:FALSE", "", true);
                        answer = false;
                    }
                    break;
                case 0:
                case 3:
                case 7:// check if folder path exists: no -> error + warning yes  -> answer = true
                    // verifyPathLength checks the three fixed paths listed in its own code and may
                    // exit. Only the Directory.Exists test below looks at inputValue, and it fails
                    // for an empty value or for a path that names a file.
                    verifyPathLength();
                    if (Directory.Exists(inputValue))
                    {
                        WriteToLog(true, "validation for path:TRUE", "", false);
                        answer = true;
                    }
                    else
                    {
                        WriteToLog(false, "validation for path:FALSE", "", true);
                        answer = false;
                    }
                    break;
                case 8:// check if "EN || "FR", "IT", DE" "RU": no -> error + warning yes  -> answer = true
                    // Membership in Defaults.allowedLanguages decides. TranslatedString separately
                    // falls back to English for any code it does not know.
                    if (Defaults.allowedLanguages.Contains(inputValue))
                    {
                        WriteToLog(true, "validation for language:TRUE", "", false);
                        answer = true;
                    }
                    else
                    {
                        WriteToLog(false, "validation for language:FALSE", "", true);
                        answer = false;
                    }
                    break;
                case 11:  // check if number within the shift limits. YES -> answer=TRUE, NO-> answer=FALSE + warning
                case 12:
                    double H;
                    // double.TryParse follows the current culture, so whether "1.5" or "1,5" is
                    // accepted depends on the Windows regional settings. The limits pass through
                    // Convert.ToInt32 before the inclusive comparison.
                    bool isNumberDouble = double.TryParse(inputValue, out H);
                    if (isNumberDouble)
                    {
                        if (Convert.ToDouble(inputValue) >= Convert.ToInt32(Defaults.shiftMinLimit) && Convert.ToDouble(inputValue) <= Convert.ToInt32(Defaults.shiftMaxLimit))
                        {
                            WriteToLog(true, "validation for shifts:TRUE", "", false);
                            answer = true;
                        }
                        else
                        {
                            WriteToLog(false, "validation for shifts:FALSE", "", true);
                            answer = false;
                        }
                    }
                    else
                    {
                        WriteToLog(false, "validation for shifts:FALSE", "", true);
                        answer = false;
                    }
                    break;
                case 2://paperbin
                    ArrayList printerTrays = new ArrayList();
                    DefaultPrinterSettings defaultPrinterSettings = new DefaultPrinterSettings();
                    // Called without names, so the result is a tray's RawKind as text, the default
                    // source's RawKind for "*", or exactly "notFound".
                    string printerTray = checkPrinterTray(ConfigSettings.OrangePaperBinSettings, ref printerTrays, false); // false mean do not get the names
                    // An empty setting needs no lookup result: the default printer's tray from
                    // DefaultPrinterSettings is used and the entry is valid.
                    if (ConfigSettings.OrangePaperBinSettings == "")
                    {
                        WriteToLog(true, "no Printer tray is set", "", false);
                        printerTray = defaultPrinterSettings.defaultPrinterTray;
                        answer = true;
                    }
                    else
                    {
                        // Every branch below accepts the entry. The only lasting effect of a
                        // "notFound" result is clearing respectConfigSettings, which later makes
                        // validateConfigSettings show the paper-bin message and continue instead
                        // of exiting.
                        if(printerTray.Length >=8)
                            {
                            string checkIfNotFound = printerTray.Substring(0, 8);
                            if (checkIfNotFound == "notFound")
                            {
                                WriteToLog(false, "Printer tray is not found", "", true);
                                respectConfigSettings = false;
                                answer = true;
                            }
                            else
                            {
                                WriteToLog(true, "Printer tray is  found", "", false);
                                answer = true;
                            }
                        }else
                        {
                            WriteToLog(true, "Printer tray is  found", "", false);
                            answer = true;
                        }

                        // Falls back to the default tray so the orange setting still gets a usable
                        // source; without this, "notFound" itself would be written as
                        // DefaultSource.
                        if (answer && ConfigSettings.OrangePaperBinSettings != "")
                        {
                            if (printerTray == "notFound")
                            {
                                printerTray = defaultPrinterSettings.defaultPrinterTray;
                            }
                        }
                    }
                    // The chosen bin goes into the reminder-copy .vpd and the default tray into
                    // the general-invoice .vpd, both for the default printer. These writes happen
                    // on every validation run, including when the bin was not found.
                    SettingThePrinter(printerTray, defaultPrinterSettings.printerName, "orange");
                    SettingThePrinter(defaultPrinterSettings.defaultPrinterTray, defaultPrinterSettings.printerName, "white");
                    break;
                case 6: case 9: // check is dynamic contents... a string content, no validation
                    answer = true;
                    break;

                // Any index without a case counts as invalid. getMessageVariant gives such an
                // index variant 0, so validateConfigSettings would then show an empty box and
                // exit.
                default:
                    answer = false;
                    WriteToLog(false, "lineNumber OUT OF BOUNCE", "", true);
                    break;
            }

            return answer;
        }
        /// <summary>
        /// Maps a zero-based config index to the variant used for a "B" message; for example index
        /// 10 gives 1 and index 2 gives 6. Indexes not listed keep 0, which has no text.
        /// </summary>
        public static int getMessageVariant(int lineNumber)
        {
            int messageVariant = 0;

            switch (lineNumber)
            {

                case 5: case 10:  //variant1 - Number of seconds.
                    messageVariant = 1;
                    break;
                case 4: //variant2 - Enable the popup window
                    messageVariant = 2;
                    break;
                case 0: case 3: case 7: //variant3 - Folder path
                    messageVariant = 3;
                    break;

                case 8:               //variant4 - Language
                    messageVariant = 4;
                    break;
                case 11: case 12:            //variant5 - ESR shifts
                    messageVariant = 5;
                    break;
                case 2:                 //variant6 - Orange paper bin (bin does not exist)
                    messageVariant = 6;
                    break;

                case 1: //dynamic - Printer name
                case 6: //dynamic - PDF native
                case 9:         //dynamic - Special delay
                    messageVariant = 0;
                    break;
            }
            WriteToLog(true, "messageVariant:" + messageVariant, "", false);
            return messageVariant;
        }
        /// <summary>
        /// Walks ConfigSettings.configSettingsLabels in order, using one counter as the index into
        /// the labels, the raw lines in configFile and the values in configSettingsValues, so all
        /// three must share one order; Main has already required 13 raw lines. Each line passes
        /// three gates: the format regex ("C" message), the label before the first tab ("A"), and
        /// isConfigValueValid ("B"). The paper-bin warning is the only message after which the walk
        /// goes on.
        /// </summary>
        public static void validateConfigSettings() //exit right away when there is an error in one of the lines
        {
            WriteToLog(true, "inside validateConfigSettings():", "", false);
            
            string[] configSettingsList = ConfigSettings.configSettingsLabels;
            string errormsg = "";
            int lineNumber = 0;
            
            foreach (var configSetting in configSettingsList)
            {
                int messageVariant = getMessageVariant(lineNumber);
                WriteToLog(true, "foreach  configSetting...", "", false);
                WriteToLog(true, "Regex to Match for the current lineExtract..." + lineNumber.ToString() + 1, "", false);
                // Requires a label of ASCII letters and underscores only, one tab, a value in
                // double quotes, and optionally a tab followed by "//" and any comment, with
                // nothing else up to the end. LogFile<TAB>"TRUE"<TAB>// note passes; a label
                // containing a digit, spaces instead of the tab, or an unquoted value fails.
                string pattern = "^([A-Za-z_])+?(\\t)(\\\"(.*?)\\\")(\\t\\/\\/.*)?$";
                if (Regex.IsMatch(ConfigSettings.configFile[lineNumber].ToString(), pattern))
                {
                    WriteToLog(true, "Regex Matched for the current lineExtract...", "", false);
                    // The label must equal the expected one exactly, including case; "logfile" in
                    // place of "LogFile" gets an "A" message.
                    if (configSetting == ConfigSettings.configFile[lineNumber].Split('\t')[0])
                    {
                        WriteToLog(true, "correct labelName..." + configSettingsList[lineNumber] + "==" + ConfigSettings.configSettingsLabels[lineNumber], "", false);
                        // The value checked is taken from configSettingsValues at the same index,
                        // not from the raw line just matched.
                        if (isConfigValueValid(ConfigSettings.configSettingsValues[lineNumber], lineNumber))
                        {
                            WriteToLog(true, "correct isConfigValueValid..." + ConfigSettings.configSettingsValues[lineNumber], "", false);
                            // A valid paper-bin entry (variant 6) whose tray was not found
                            // produces a warning and lets validation continue; userInput here is
                            // the label text, which variant 6 does not use.
                            if (messageVariant == 6 && respectConfigSettings == false)
                            {
                                errormsg = getConfigValidationErrorMessage(ConfigSettings.LanguageSettings, "B", messageVariant, ConfigSettings.configFile[lineNumber].Split('\t')[0], configSetting, lineNumber);
                                MessageBox.Show(errormsg);
                                WriteToLog(false, errormsg, "", true);

                            }

                        }
                        else
                        {
                            // Every index except 1 is fatal when invalid: the "B" message is
                            // logged, shown, and the process ends.
                            if (lineNumber != 1)
                            {
                                WriteToLog(false, "else, we really consider it as an error and not allow filedetector to run", "", true);
                                WriteToLog(false, "Message B to be displayed. Value is not valid", "", true);
                                WriteToLog(false, "userInput:" + ConfigSettings.configSettingsValues[lineNumber], "", true);
                                WriteToLog(false, "lineNumber:" + lineNumber, "", true);
                                WriteToLog(false, "configSettingsList[lineNumber]:" + configSettingsList[lineNumber], "", true);
                                errormsg = getConfigValidationErrorMessage(ConfigSettings.LanguageSettings, "B", messageVariant, ConfigSettings.configSettingsValues[lineNumber], configSetting, lineNumber);
                                WriteToLog(false, errormsg, "", true);
                                MessageBox.Show(errormsg);
                                Environment.Exit(0);
                            }
                        }
                    }
                    else
                    {
                        // The line had the right shape but a different label; the text quotes both
                        // the label found and the one expected.
                        WriteToLog(false, "Message A to be displayed. Label Name is incorrect", "", true);
                        errormsg = getConfigValidationErrorMessage(ConfigSettings.LanguageSettings, "A", messageVariant, ConfigSettings.configFile[lineNumber].Split('\t')[0], configSetting, lineNumber);
                        MessageBox.Show(errormsg);
                        Environment.Exit(0);

                    }

                }
                else
                {
                    // The line did not match the format regex. Split('\t')[0] still yields
                    // something to report: the whole line when it contains no tab.
                    WriteToLog(false, "Message C to be displayed. Structure is incorrect", "", true);
                    errormsg = getConfigValidationErrorMessage(ConfigSettings.LanguageSettings, "C", messageVariant, ConfigSettings.configFile[lineNumber].Split('\t')[0], configSetting, lineNumber);
                    MessageBox.Show(errormsg);
                    Environment.Exit(0);
                }
                // Reached only when the line was accepted, since every rejection above exits.
                lineNumber++;
            }
            
        }

        /// <summary>
        /// Logs operating-system details from the WMI class Win32_OperatingSystem with alwaysLog
        /// set, so they are written whatever the LogFile setting. With several result objects each
        /// one is logged, but osName keeps only the caption and architecture of the last.
        /// </summary>
        public static void getEnvironmentDetails()
        {
            WriteToLog(true, "STARTED: " + ConfigSettings.WEB_APP_NAMESettings +".exe", "", true);
            WriteToLog(true, "/*-----------------------------------------------*/", "", true);
            WriteToLog(true, "ENVIRONMENT DETAILS:", "", true);
            string osName = "";
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                ManagementObjectCollection information = searcher.Get();
                if (information != null)
                {
                    foreach (ManagementObject obj in information)
                    {
                        WriteToLog(true, "OSLanguage code :" + obj["OSLanguage"].ToString(), "", true);
                        WriteToLog(true, "Name:" + obj["Name"].ToString(), "", true);
                        WriteToLog(true, "BootDevice:" + obj["BootDevice"].ToString(), "", true);
                        WriteToLog(true, "FreePhysicalMemory:" + obj["FreePhysicalMemory"].ToString(), "", true);
                        WriteToLog(true, "WindowsDirectory:" + obj["WindowsDirectory"].ToString(), "", true);
                        WriteToLog(true, "CodeSet:" + obj["CodeSet"].ToString(), "", true);
                        WriteToLog(true, "SystemDevice:" + obj["SystemDevice"].ToString(), "", true);
                        osName = obj["Caption"].ToString() + " - " + obj["OSArchitecture"].ToString();
                    }

                }
                // Rewrites the two named Windows version strings in the caption to the names
                // given; other captions pass through unchanged.
                osName = osName.Replace("NT 5.1.2600", "XP");
                osName = osName.Replace("NT 5.2.3790", "Server 2003");
                WriteToLog(true, osName.ToString(), "", true);
                WriteToLog(true, "/*-----------------------------------------------*/", "", true);
            }
        }
        /// <summary>
        /// type true marks a detail entry and false an error entry. Only calls with type true or
        /// alwaysLog true can reach the file, and those without alwaysLog are written only when
        /// LogFile is "TRUE" or "2" in any case. So WriteToLog(false, msg, "", false) writes
        /// nothing at all, and LogFile "1" writes only alwaysLog entries. Every call first requires
        /// the config file in Application.StartupPath; otherwise it shows a box and ends the
        /// process.
        /// </summary>
        public static void WriteToLog(bool type, string message, string filename,bool alwaysLog = false)
        {
            string Type = "";

            // Because this test runs on every call and before the type and alwaysLog tests, any
            // method that logs, TranslatedString included, ends the process once the config file
            // is gone.
            if (!File.Exists(Path.Combine(Application.StartupPath, ConfigSettings.configFilename)))
            {
                System.Windows.Forms.MessageBox.Show(Application.StartupPath + "\\" + ConfigSettings.configFilename + " is not found");

                Environment.Exit(0);
            }
            if (type || alwaysLog)
            {
                // The log always goes to log.txt beside the executable, not to the download
                // folder.
                string filePath = Path.Combine(Application.StartupPath, "log.txt");
                String currentDateTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
                // ">--" marks detail entries and ">>>" error entries, so the two kinds can be told
                // apart in the file.
                if (type)
                {
                    Type = ">--";
                }
                else
                {
                    Type = ">>>";
                }
                if (ConfigSettings.LogFileSettings.ToUpper() == "TRUE" || ConfigSettings.LogFileSettings.ToUpper() == "2" || alwaysLog)
                {
                    // If creating log.txt fails, a box reports it and the append below is still
                    // attempted with its retries.
                    if (!File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                    {
                        try
                        {
                            File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                        }
                        catch (Exception e)
                        {
                            // Logged only when another program has created log.txt meanwhile;
                            // otherwise the call would come back here without end.
                            if (File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                                WriteToLog(false, e.ToString(), "", true);
                            System.Windows.Forms.MessageBox.Show("Creating log.txt Failed." + e.ToString());
                        }
                    }
                    bool logged = false;
                    int logRetryAttempts = 0;
                    // Each entry holds the timestamp, Defaults.filedetectorVersion, six spaces,
                    // the type marker and the message. The append below prefixes it with CRLF, so
                    // the file starts with an empty line.
                    string logMessage = (currentDateTime + Defaults.filedetectorVersion + "      " + Type + message);
                    string logRetryAttemptsLog = "";
                    // Retries a failed append up to 10 times, 10 ms apart, so a log file that stays
                    // locked or unwritable does not hang the program. From the second try on,
                    // the entry carries a note; the fourth try appends " (retrying to log #3)".
                    do
                    {
                        try
                        {
                            File.AppendAllText(filePath, ("\r\n" + logMessage + logRetryAttemptsLog));
                            logged = true;
                        }
                        catch
                        {
                            if (logRetryAttempts < 10)
                            {
                                logRetryAttempts++;
                                logRetryAttemptsLog = " (retrying to log #" + logRetryAttempts + ")";
                                Thread.Sleep(10);
                            }
                            else
                                logged = true;
                        }
                    }
                    while (!logged);
                }
            }
        }
        /// <summary>
        /// Returns the argument for the given language code through a dictionary keyed "EN", "DE",
        /// "FR", "IT" and "RU". The parameters come in that order; the Lang array lists IT before
        /// FR, which does not matter since it is only tested for membership. The comparison is
        /// case-sensitive, so "fr", null or any unknown code gives the English text. Each call also
        /// logs, so it needs the config file like every WriteToLog call.
        /// </summary>
        public static string TranslatedString(String Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> Dictionary = new Dictionary<string, string>();
            string[] Lang = { "EN", "DE", "IT", "FR", "RU" };
            string finalString = "";
            Dictionary["EN"] = EN;
            Dictionary["DE"] = DE;
            Dictionary["FR"] = FR;
            Dictionary["IT"] = IT;
            Dictionary["RU"] = RU;
            if (Lang.Contains(Language))
            {
                WriteToLog(true, "Language settings(" + Language + ")  found. Choosing this language as default.", "", false);
                finalString = Dictionary[Language];
            }
            else
            {
                WriteToLog(false, "Language settings(" + Language + ") not found. Choosing EN as default.", "", false);
                finalString = Dictionary["EN"];
            }
            return finalString;
        }
        /// <summary>
        /// Deletes a file or, with isDirectory, a folder and all its contents. When the config file
        /// exists and LogFile is exactly "TRUE", "1" or "2", the item goes to the recycle bin
        /// through Microsoft.VisualBasic.FileIO, showing only error dialogs. Otherwise, including a
        /// missing config file, it is deleted permanently. Unlike WriteToLog this compares
        /// case-sensitively, so "true" means permanent deletion. Exceptions are not caught here;
        /// callers that expect failure wrap the call.
        /// </summary>
        public static void permanentDeleteOrRecycleBin(bool isDirectory, string file)
        {
            if (File.Exists(Path.Combine(Application.StartupPath, ConfigSettings.configFilename)) )
            {
                if (ConfigSettings.LogFileSettings == "TRUE" || ConfigSettings.LogFileSettings == "1" || ConfigSettings.LogFileSettings == "2")
                {
                    if (isDirectory)
                    {
                        FileSystem.DeleteDirectory(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    else
                    {
                        FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                }
                else
                {
                    if (isDirectory)
                    {
                        Directory.Delete(file, true);
                    }
                    else
                    {
                        File.Delete(file);
                    }
                }
            }
            else
            {
                if (isDirectory)
                {
                    Directory.Delete(file, true);
                }
                else
                {
                    File.Delete(file);
                }
            }
        }
        /// <summary>
        /// Being async void, it returns to its caller at the first await that does not complete at
        /// once, so the caller cannot wait for the copy; ProcessFile therefore polls the
        /// destination size. File.Open with only a mode opens the source read-write without
        /// sharing, so it must not be held open elsewhere, and File.Create overwrites an existing
        /// destination.
        /// </summary>
        public static async void CopyFile(string sourceFile, string destinationFile)//for copying the file from the download folder to a temporary folder
        {
            try
            {
                using (var sourceStream = File.Open(sourceFile, FileMode.Open))
                {
                    using (var destinationStream = File.Create(destinationFile))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                        WriteToLog(true, "copying: destinationStream: " + destinationStream, "", false);
                    }
                }
            }
            catch (IOException ioException)
            {
                // This call has type false and alwaysLog false, so WriteToLog writes nothing for
                // an IOException; other exceptions below are logged.
                WriteToLog(false, "An IOException occured during move, " + ioException.Message.ToString(), "", false);
            }
            catch (Exception exception)
            {
                WriteToLog(false, "An exception occured during move, " + exception.Message.ToString(), "", true);
            }
        }
        /// <summary>
        /// Copies as CopyFile does and then deletes the source through permanentDeleteOrRecycleBin,
        /// so the source may end up in the recycle bin. The delete runs only after both streams are
        /// closed and only if the copy did not throw, so a failed copy leaves the source in place.
        /// Being async void, it can return before any of this completes.
        /// </summary>
        public static async void MoveFile(string sourceFile, string destinationFile) //copies the file and deletes the source
        {
            try
            {
                using (var sourceStream = File.Open(sourceFile, FileMode.Open))
                {
                    using (var destinationStream = File.Create(destinationFile))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                        WriteToLog(true, "moving: destinationStream: " + destinationStream, "", false);
                    }
                }
                permanentDeleteOrRecycleBin(false, sourceFile);
            }
            catch (IOException ioException)
            {

                WriteToLog(false, "An IOException occured during move, " + ioException.Message.ToString(), "", true);
            }
            catch (Exception exception)
            {
                WriteToLog(false, "An exception occured during move, " + exception.Message.ToString(), "", true);
            }
        }
        /// <summary>
        /// Maps the type letter from the first name field to a minimum size in bytes, which
        /// WebAppFileChecker compares with FileInfo.Length: F 50, G 10, W 200, B 400, E 1000. For
        /// example a 150-byte W file is left for a later pass.
        /// </summary>
        public static int getMinimumFileSize(string type) // for checking if its above a certain filesize, so that we can prevent extracting from smaller filesizes
        {
            int os_F = 50;
            int os_G = 10;
            int os_W = 200;
            int os_B = 400;
            int os_E = 1000;
            IDictionary<string, int> Dictionary = new Dictionary<string, int>();
            Dictionary["F"] = os_F;
            Dictionary["W"] = os_W;
            Dictionary["B"] = os_B;
            Dictionary["E"] = os_E;
            Dictionary["G"] = os_G;
            // A type without an entry (L) has no minimum.
            return Dictionary.ContainsKey(type) ? Dictionary[type] : 0;
        }
        /// <summary>
        /// Clears leftovers in Application.StartupPath only, not in the download folder:
        /// "extracted*" folders (files first, then the folder), "Emergency*" folders, "*.zip"
        /// files, files ending in "." plus WEB_APP_NAME, "TempTestUnzipFolder*" folders (in two
        /// identical passes) and "TestExtract*" folders. Delete errors are not caught here; Main
        /// calls this after registering its unhandled-exception handler, so such an error ends the
        /// process with that handler's message.
        /// </summary>
        public static void deleteAllExtractedFolderAndZipFiles()
        {
            WriteToLog(true, "deleteAllExtractedFolderAndZipFiles", "", false);
            string[] dirs = Directory.GetDirectories(Application.StartupPath, "extracted*");
            WriteToLog(true, "DELETING ALL EXTRACTED FOLDERS:", "", false);
            foreach (var item in dirs)
            {
                WriteToLog(true, "getting folder: " + item, "", false);
                string[] folderFiles = Directory.GetFiles(item);
                foreach (var file in folderFiles)
                {
                    WriteToLog(true, "Deleting file: " + file, "", false);
                    permanentDeleteOrRecycleBin(false, file);
                }
                WriteToLog(true, "Deleting folder: " + item, "", false);
                permanentDeleteOrRecycleBin(true, item);
            }
            WriteToLog(true, "DELETING ALL EXTRACTED FOLDERS EMERGENCY:", "", false);
            string[] extractedFolders = Directory.GetDirectories(Application.StartupPath, "Emergency*");
            foreach (var extractedFolder in extractedFolders)
            {
                WriteToLog(true, "getting folder: " + extractedFolder, "", false);
                permanentDeleteOrRecycleBin(true, extractedFolder);
            }
            WriteToLog(true, "DELTEING ALL ZIP FILES:", "", false);
            string[] zipFiles = Directory.GetFiles(Application.StartupPath, "*.zip");
            foreach (var zipfile in zipFiles)
            {
                WriteToLog(true, "Deleting zipfile: " + zipfile, "", false);
                permanentDeleteOrRecycleBin(false, zipfile);
            }
            WriteToLog(true, "DELTEING ALL WEB_APP FILES:", "", false);
            // With WEB_APP_NAME "App" the pattern is "*.App". Downloads waiting in the download
            // folder are not touched unless that folder is the program folder.
            string[] web_appFiles = Directory.GetFiles(Application.StartupPath, "*." + ConfigSettings.WEB_APP_NAMESettings);
            foreach (var zipfile in web_appFiles)
            {
                WriteToLog(true, "Deleting zipfile: " + zipfile, "", false);
                permanentDeleteOrRecycleBin(false, zipfile);
            }
            WriteToLog(true, "DELETING ALL EXTRACTED FOLDERS EMERGENCY:", "", false);
            string[] testExtractFolders = Directory.GetDirectories(Application.StartupPath, "TempTestUnzipFolder*");
            foreach (var testExtractFolder in testExtractFolders)
            {
                WriteToLog(true, "getting folder: " + testExtractFolder, "", false);
                permanentDeleteOrRecycleBin(true, testExtractFolder);
            }
            WriteToLog(true, "DELETING ALL EXTRACTED FOLDERS EMERGENCY:", "", false);
            string[] TempTestUnzipFolders = Directory.GetDirectories(Application.StartupPath, "TempTestUnzipFolder*");
            foreach (var TempTestUnzipFolder in TempTestUnzipFolders)
            {
                WriteToLog(true, "getting folder: " + TempTestUnzipFolder, "", false);
                permanentDeleteOrRecycleBin(true, TempTestUnzipFolder);
            }
            WriteToLog(true, "DELETING ALL TestExtract:", "", false);
            string[] TestExtracts = Directory.GetDirectories(Application.StartupPath, "TestExtract*");
            foreach (var TestExtract in TestExtracts)
            {
                WriteToLog(true, "getting folder: " + TestExtract, "", false);
                permanentDeleteOrRecycleBin(true, TestExtract);
            }
        }
        /// <summary>
        /// Despite the name it only returns the translated list text; validateConfigSettings shows
        /// it in a box. printerTrayNames holds one quoted name per line, as checkPrinterTray builds
        /// it.
        /// </summary>
        public static string showPopUpOfAllAvailablePaperBin(string Language, string printerTrayNames)
        {

            return (TranslatedString(Language,
"INFO: These are the list of available paper bins:\n" + printerTrayNames ,
"HINWEIS: Dies ist die Liste der verfügbaren Papierfach:\n" + printerTrayNames ,
"INFO : Il s'agit de la liste des bacs à papier disponibles: \n" + printerTrayNames ,
"INFO: Questa è la lista dei vassoi di carta disponibili:: \n" + printerTrayNames ,
"ИНФО: Вот список доступных контейнеров для бумаги:\n" + printerTrayNames));
        }
        /// <summary>
        /// Returns the translated warning for a paper bin absent from the default printer; the
        /// caller shows it, and the bin name in the text is read from
        /// ConfigSettings.OrangePaperBinSettings.
        /// </summary>
        public static string showPopUpOfNotFoundPaperBin(string Language, int lineNumber, string OrangePaperBinSettings)
        {

            return (TranslatedString(Language,
"WARNING: In your default printer, the tray \""
    + ConfigSettings.OrangePaperBinSettings + "\" for the perforated payment slip paper was not found."
 + "\nTherefore, if you want to print invoices, it will be done in single tray printer mode (with paper change by hand)." +
 "\n\nPossible causes:\n* In your Windows printer settings, you have changed your default printer.\n    In particular, the option \"Windows manages default printer\" must not be checked !" +
 "\n" +
 "* If you want to set up your dual-slot invoice printer for " + ConfigSettings.WEB_APP_NAMESettings +" for the first time, set the value for OrangePaperBin in Config.txt to \"?\".\n    Then you will get the list of all print bins of your default printer, and set the desired bin in place of the \"?\"." +
 "\nOnce you have fixed the cause, you have to restart the " + ConfigSettings.WEB_APP_NAMESettings +".exe program (with the black and white icon).",
"WARNUNG: Bei Ihrem Standarddrucker wurde der Schacht " + ConfigSettings.OrangePaperBinSettings + " für das perforierte Einzahlungsschein-Papier nicht gefunden."
 + "\nFalls Sie Rechnungen drucken wollen, geschieht dies daher im Einschachtdrucker-Modus (mit Papierwechsel von Hand)." +
 "\n\nMögliche Ursachen:\n* In Ihren Windows-Druckereinstellungen haben Sie Ihren Standarddrucker gewechselt.\n    Insbesondere darf die Option \"Windows verwaltet Standarddrucker\" nicht angekreuzt sein !" +
 "\n" +
 "* Falls Sie Ihren Zweischacht-Rechnungsdrucker erstmals für \"" + ConfigSettings.WEB_APP_NAMESettings +"\" einrichten wollen, setzen Sie in Config.txt den Wert für OrangePaperBin auf \"?\".\n    Dann erhalten Sie die Liste aller Druckschächte Ihres Standarddruckers, und setzen den gewünschten Schacht an Stelle des \"?\"." +
 "\nHaben Sie die Ursache behoben, müssen Sie das Programm " + ConfigSettings.WEB_APP_NAMESettings +".exe (mit dem schwarz-weissen Icon) neu starten.",
"ATTENTION : Sur votre imprimante standard, le bac \"" + ConfigSettings.OrangePaperBinSettings + "\" pour le papier perforé des bulletins de versement n'a pas été trouvé."
 + "\nSi vous souhaitez imprimer des factures, vous devez donc le faire en mode d'impression à un seul bac (avec changement de papier manuel)." +
 "\n\nCauses possibles: :\n* Dans vos paramètres d'impression Windows, vous avez changé d'imprimante par défaut." +
 "\n" +
 "  En particulier, l'option \"Windows gère l'imprimante par défaut\" ne doit pas être cochée !" +
 "\n* Si vous voulez configurer votre imprimante de factures à deux bacs pour la première fois pour " + ConfigSettings.WEB_APP_NAMESettings +", mettez la valeur pour OrangePaperBin sur \"?\" dans Config.txt." +
 "\n" +
 "  Vous obtiendrez alors la liste de tous les bacs d'impression de votre imprimante standard, et vous mettrez le bac souhaité à la place du \"?\"." +
 "\nUne fois que vous avez éliminé la cause, vous devez redémarrer le programme " + ConfigSettings.WEB_APP_NAMESettings +".exe (avec l'icône noire et blanche).",
"ATTENZIONE: Il vassoio \"" + ConfigSettings.OrangePaperBinSettings + "\" per la carta perforata della polizza di pagamento non è stato trovato sulla vostra stampante standard."
 + "\nPertanto, se volete stampare delle fatture, questo viene fatto in modalità stampante a vassoio singolo (con cambio carta a mano)." +
 "\n\nPossibili cause:\n* Nelle impostazioni della stampante di Windows hai cambiato la stampante predefinita." +
 "\n" +
 "  In particolare, l'opzione \"Windows gestisce la stampante predefinita\" non deve essere spuntata!" +
 "\n* Se vuoi impostare la tua stampante di fatture a due slot per " + ConfigSettings.WEB_APP_NAMESettings +" per la prima volta, imposta il valore di OrangePaperBin su \"?\" in Config.txt." +
 "\n" +
 "  Poi otterrete l'elenco di tutti i bidoni di stampa della vostra stampante predefinita, e impostate il bidone desiderato al posto del \"?\"." +
 "\nUna volta eliminata la causa, dovete riavviare il programma " + ConfigSettings.WEB_APP_NAMESettings +".exe (con l'icona bianca e nera).",
"Внимание: Лоток \"" + ConfigSettings.OrangePaperBinSettings + "\" для перфорированной бумаги для платежных квитанций не был найден на вашем стандартном принтере."
 + "\nПоэтому, если вы хотите печатать счета, это делается в режиме принтера с одним лотком (со сменой бумаги вручную)." +
 "\n\nВозможные причины:\n* В настройках принтера Windows вы изменили принтер по умолчанию." +
 "\n" +
 "    В частности, опция \"Windows управляет принтером по умолчанию\" не должна быть отмечена!" +
 "\n* Если вы хотите впервые настроить двухслотовый принтер счетов для " + ConfigSettings.WEB_APP_NAMESettings +", установите значение для OrangePaperBin в \"?\" в файле Config.txt." +
 "\n" +
 "    Затем вы получите список всех бункеров печати вашего принтера по умолчанию и установите нужный бункер вместо символа \"?\"." +
 "\nПосле устранения причины необходимо перезапустить программу " + ConfigSettings.WEB_APP_NAMESettings +".exe (с черно-белым значком)."));
        }
        /// <summary>
        /// Looks up a paper source on the default printer, as a new PrintDocument sees it, and
        /// returns it as text. "*" returns the RawKind of the default page settings' source. Any
        /// other value is compared exactly and case-sensitively with each source name, and a match
        /// returns that source's RawKind. Without a match the result is "notFound", followed by
        /// "\n" and each quoted name when getnames is set. Example with sources "Tray 1" (RawKind
        /// 257) and "Manual": "Tray 1" gives "257", "Tray 3" with names gives "notFound\n\"Tray
        /// 1\"\n\"Manual\"".
        /// </summary>
        public static string checkPrinterTray(string OrangePaperBinValue, ref ArrayList paperTrays , bool getnames)
        {
            WriteToLog(true, "Checking printer tray", "", false);
            PrintDocument docToPrintDouble = new PrintDocument();
            PaperSource st;
            string PrinterTrayFound = "notFound";
            WriteToLog(true, "OrangePaperBinValue:" + OrangePaperBinValue, "", false);
            st = docToPrintDouble.DefaultPageSettings.PaperSource;
            // The "*" path skips the source loop, so the caller's list stays empty.
            if (OrangePaperBinValue == "*")
            {
                DefaultPrinterSettings defaultPrinterSettings = new DefaultPrinterSettings();
                int WindowsKind = docToPrintDouble.DefaultPageSettings.PaperSource.RawKind;
                PrinterTrayFound = WindowsKind.ToString();
            }
            else {
                // The loop does not stop at a match, so every name is collected, and if two
                // sources share a name the later one's RawKind wins.
                for (int i = 0; i <= docToPrintDouble.PrinterSettings.PaperSources.Count - 1; i++)
                {
                    st = docToPrintDouble.PrinterSettings.PaperSources[i];
                    WriteToLog(true, "collect Printer trays: " + st.SourceName.ToString(), "", false);
                    // Every source is added to the caller's list, matched or not; each caller
                    // passes a new list, so entries do not pile up across calls.
                    paperTrays.Add("\"" + st.SourceName + "\"");
                    if (st.SourceName == OrangePaperBinValue)
                    {

                        WriteToLog(true, "found printer tray: " + st.SourceName.ToString(), "", false);
                        PrinterTrayFound = st.RawKind.ToString();
                        
                    }

                }
                if (PrinterTrayFound == "notFound")
                {
                    if (getnames)
                    {
                        foreach (var item in paperTrays)
                        {
                            PrinterTrayFound = PrinterTrayFound + '\n' + item;
                        }
                    }
                }
                WriteToLog(true, "match for printer tray: " + PrinterTrayFound, "", false);
            }
            return (PrinterTrayFound);
        }
        /// <summary>
        /// Writes a printer's name, tray and a global shift into one of two .vpd profile files at
        /// fixed subpaths of a configured directory. paperType "white" selects the general-invoice
        /// file, and any other value the reminder-copy file. Missing files are created empty first;
        /// a failure there, such as a missing folder, is only logged. isConfigValueValid calls it
        /// twice per validation, once for each file.
        /// </summary>
        public static void SettingThePrinter(string printerTray, string printerName, string paperType)
        {
            WriteToLog(true, "SettingThePrinter", "", false);
            string file_generalinvoicerequest = ConfigSettings.SUMEX_DirSettings + @"\XmlManagers\generalInvoiceRequestManager\generalinvoicerequest450_gr_detail_dt.vpd";
            string file_reminderinvoicecopy = ConfigSettings.SUMEX_DirSettings + @"\XmlManagers\generalInvoiceRequestManager\GeneralInvoiceRequest450_R_Summary_dt.vpd";
            string vpd_field = "$DOCUMENT_GLOBAL_SHIFT";
            string current = Directory.GetCurrentDirectory();
            // Millimetres to twips: a twip is 1/1440 inch and an inch is 25.4 mm, which gives
            // about 56.69 twips per millimetre.
            double mm_to_twips_conversion = 56.6933226702;
            WriteToLog(true, "computeShiftDown:" + Convert.ToDecimal(ConfigSettings.EsrPrint_Shift_Down_mmSettings).ToString(), "", false);
            // Shifts are rounded to whole twips: 2.5 mm gives 2.5 × 56.6933 ≈ 141.73, stored as
            // 142, and -1 mm gives about -56.69, stored as -57. Math.Round without a mode rounds
            // exact halves to the even neighbour.
            double computeShiftDown = Math.Round(mm_to_twips_conversion * ConfigSettings.EsrPrint_Shift_Down_mmSettings, 0);
            double computeShiftRight = Math.Round(mm_to_twips_conversion * ConfigSettings.EsrPrint_Shift_Right_mmSettings, 0);
            WriteToLog(true, "EsrPrint_Shift_Right_mm_Settings: " + ConfigSettings.EsrPrint_Shift_Right_mmSettings, "", false);
            if (!File.Exists(file_generalinvoicerequest))
            {
                try
                {
                    WriteToLog(true, "trying to create" + file_generalinvoicerequest, "", false);
                    File.Create(file_generalinvoicerequest).Close();
                }
                catch (Exception e)
                {
                    WriteToLog(false, "FAILED: trying to create" + file_generalinvoicerequest + " " + e.ToString(), "", true);
                }
            }
            if (!File.Exists(file_reminderinvoicecopy))
            {
                try
                {
                    WriteToLog(true, "trying to create" + file_reminderinvoicecopy, "", false);
                    File.Create(file_reminderinvoicecopy).Close();
                }
                catch (Exception e)
                {
                    WriteToLog(false, "FAILED: trying to create" + file_reminderinvoicecopy + " " + e.ToString(), "", true);
                }

            }
            // Right shift first, then down shift, joined by a comma; with the examples above the
            // value is "-57,142". Both numbers are whole, so no decimal separator enters the
            // string.
            string global_shift_value = computeShiftRight + "," + computeShiftDown;
            // The uppercase host name names the section for the device entries, so entries written
            // from different computers land in different sections of the same file.
            string computerName = System.Net.Dns.GetHostName().ToUpper();
            WriteToLog(true, "computerName:" + computerName, "", false);
            WriteToLog(true, "global_shift_value:" + global_shift_value, "", false);
            WriteToLog(true, "printerTray:" + printerTray, "", false);
            WriteToLog(true, "About to write to .vpd...", "", false);
            // Both branches write the same entries into their file: the shift under the printer's
            // section, and DeviceName, an empty PortName, DriverName (the printer name again) and
            // DefaultSource under the host section.
            if (paperType == "white")
            {
                WritePrivateProfileStringW(computerName, vpd_field, global_shift_value, "");
                WritePrivateProfileStringW(printerName, vpd_field, global_shift_value, file_generalinvoicerequest);
                WritePrivateProfileStringW(computerName, "DeviceName", printerName, file_generalinvoicerequest);
                WritePrivateProfileStringW(computerName, "PortName", "", file_generalinvoicerequest);
                WritePrivateProfileStringW(computerName, "DriverName", printerName, file_generalinvoicerequest);
                WritePrivateProfileStringW(computerName, "DefaultSource", printerTray, file_generalinvoicerequest);
            }
            else
            {
                WritePrivateProfileStringW(printerName, vpd_field, global_shift_value, file_reminderinvoicecopy);
                WritePrivateProfileStringW(computerName, "DeviceName", printerName, file_reminderinvoicecopy);
                WritePrivateProfileStringW(computerName, "PortName", "", file_reminderinvoicecopy);
                WritePrivateProfileStringW(computerName, "DriverName", printerName, file_reminderinvoicecopy);
                WritePrivateProfileStringW(computerName, "DefaultSource", printerTray, file_reminderinvoicecopy);
            }
            WriteToLog(true, "Writting to .vpd is done!", "", false);
            WriteToLog(true, "DefaultSource:" + printerTray.ToString(), "", false);
            WriteToLog(true, "printerName:" + printerName, "", false);
        }
        public static Process PriorProcess() // Returns a System.Diagnostics.Process pointing to a pre-existing process with the same name as the current one, if any; or null if the current process is unique.
        {
            Process curr = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcessesByName(curr.ProcessName);
            foreach (Process p in procs)
            {
                // Both the id and the executable path must match, so a copy of the program started
                // from another folder is not counted and both run. Main returns at once when this
                // finds a match, leaving the first instance as the only watcher.
                if ((p.Id != curr.Id) && (p.MainModule.FileName == curr.MainModule.FileName))
                    return p;
            }
            return null;
        }
        /// <summary>
        /// Logs whether dir exists; a missing folder shows a translated box asking to fix the
        /// config file or create the folder, and ends the process.
        /// </summary>
        public static void checkDirectoryIfExisitng(string dir)
        {
            if (Directory.Exists(dir))
            {
                WriteToLog(true, "DIR: " + dir + "is existing.", "", false);
            }
            else
            {
                WriteToLog(true, "DIR: " + dir + "is NOT existing.", "", false);
                MessageBox.Show(TranslatedString(ConfigSettings.LanguageSettings, "ERROR: The folder  " + dir + " does not exist. Please correct the file " + ConfigSettings.configFilename + " or create this missing folder.", "FEHLER: Der Ordner  " + dir + " existiert nicht. Bitte korrigieren Sie die Datei " + ConfigSettings.configFilename + " oder erstellen Sie diesen fehlenden Ordner.", "ERREUR: Le dossier  " + dir + " n'existe pas. Veuillez corriger le fichier " + ConfigSettings.configFilename + " ou créer ce dossier manquant.", "ERRORE: La cartella  " + dir + " non esiste. Si prega di correggere il file " + ConfigSettings.configFilename + " o creare questa cartella mancante.", "ОШИБКА: Папки  " + dir + " не существует. Пожалуйста, исправьте файл " + ConfigSettings.configFilename + " или создайте недостающую папку."));
                Environment.Exit(0);
            }

        }
        /// <summary>
        /// Reports a file as locked when it cannot be opened for exclusive read-write access; any
        /// exception, including a missing file, counts as locked. The stream is closed in finally,
        /// so the test itself does not leave the file held.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        /// <summary>
        /// The order matters: validation comes first, which can exit, writes the .vpd printer data
        /// and may clear respectConfigSettings; then the helper check; then WebAppFileChecker's
        /// watch loop.
        /// </summary>
        public static void checkConfigFileSettings()
        {
            validateConfigSettings();
            checkExeFiles();
            WebAppFileChecker(ConfigSettings.configFile);

        }
        /// <summary>
        /// Starts the "_U.exe" helper from Application.StartupPath for one downloaded file without
        /// waiting for it to finish. The name must have at least five underscore fields, which the
        /// download filter guarantees; for "W_012_03_123456789_87654321.App", field 2 before any
        /// dot is "03". After starting, it pauses 200 ms. A start failure is only logged, and the
        /// caller still marks the file as seen.
        /// </summary>
        public static void callUnzipExe(string WEB_APP_NAMESettings, string file_name, string DownloadPathCombined)
        {
            string numb = "";
            string[] broken_dotting;
            string web_env = "live";
            string[] brokenString = file_name.Split(new char[] { '_' });
            numb = brokenString[2];
            broken_dotting = numb.Split(new char[] { '.' });
            web_env = broken_dotting[0];
            string[] brokenString_vers = file_name.Split(new char[] { '_' });
            string[] brokenString_version = brokenString_vers[4].Split(new char[] { '.' });
            string cutoff = brokenString_version[0];
            // The thirteen settings go to the helper in this fixed order, marked 0 to 12, the same
            // order Main logs them in. They are comma-joined into one quoted argument, and numbers
            // go through their default ToString.
            ArrayList argumentList = new ArrayList();
            argumentList.Add(ConfigSettings.LANServerSettings);//0
            argumentList.Add(ConfigSettings.LabelPrinterSettings);//1
            argumentList.Add(ConfigSettings.OrangePaperBinSettings);//2
            argumentList.Add(ConfigSettings.DownloadPathSettings);//3
            argumentList.Add(ConfigSettings.LogFileSettings); //4
            argumentList.Add(ConfigSettings.DelayInMillisecondsSettings);//5
            argumentList.Add(ConfigSettings.WEB_APP_NAMESettings);//6
            argumentList.Add(ConfigSettings.SUMEX_DirSettings);//7
            argumentList.Add(ConfigSettings.LanguageSettings);//8
            argumentList.Add(ConfigSettings.DownloadLinkSettings);//9
            argumentList.Add(ConfigSettings.SpecialDelaySettings);//10
            argumentList.Add(ConfigSettings.EsrPrint_Shift_Down_mmSettings);//11
            argumentList.Add(ConfigSettings.EsrPrint_Shift_Right_mmSettings);//12
            // The command has four double-quoted parts separated by Defaults.argumentSeperator:
            // the full download path, the file name, the comma-joined settings, and
            // respectConfigSettings as "True" or "False".
            string command = @"""" + DownloadPathCombined + @"""" + Defaults.argumentSeperator + @"""" + file_name + @"""" + Defaults.argumentSeperator + @"""" + string.Join(",", argumentList.ToArray()) + @"""" + Defaults.argumentSeperator + @"""" + respectConfigSettings + "\"";
            try
            {
                Process extractor = new Process()
                {
                    StartInfo = { FileName = Application.StartupPath + "\\" + WEB_APP_NAMESettings + "_U.exe", WindowStyle = ProcessWindowStyle.Minimized, Arguments = command, CreateNoWindow = true }
                };

                extractor.Start();
                WriteToLog(true, "STARTING: " + WEB_APP_NAMESettings + "_U.exe ", web_env, false);
            }
            catch (Exception e)
            {
                WriteToLog(false, " FAILED: opening " + WEB_APP_NAMESettings + "_" + brokenString_vers[0] + ".exe " + Convert.ToString(e), web_env, true);
            }
            Thread.Sleep(200);
        }
        /// <summary>
        /// Requires every config line to contain at least one tab, since Split('\t') then gives two
        /// or more parts. The first line without a tab shows a box and ends the process, so
        /// whenever the method returns, it returns true. For example, LogFile and "TRUE" separated
        /// by spaces yield one part and exit.
        /// </summary>
        public static bool checkExplode(string[] settings)
        {
            bool explode = true;

            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i].Split('\t').Length < 2)
                {
                    explode = false;
                    string message = "The settings in line # " + settings[i] + " contains less than 2 tabs. Please make sure that You have <LABEL_NAME><TAB><\"><VALUE><\"> or <LABEL_NAME><TAB><\"VALUE\"><TAB><//><COMMENTS>";
                    MessageBox.Show(message);
                    WriteToLog(false, message, "", true);
                    Environment.Exit(0);
                }
            }
            return explode;
        }
        /// <summary>
        /// Runs the watcher. It checks the config lines for tabs, prints the version and a
        /// translated notice to the console, and deletes downloads whose sixth name field is "0"
        /// and any leftover Z marker file. Then it polls the download folder forever. A file goes
        /// to callUnzipExe only when its name matches the type regex, no ".part" companion exists,
        /// it meets its type's minimum size and has not grown for about 131 ms, and
        /// checkFileVersion lets it through.
        /// </summary>
        public static void WebAppFileChecker(string[] text)/* Config.txt file as parameter*/
        {/*
            * 1. first, check if every settings in config.txt are analysable.
            */
            checkExplode(text);

            /*
             * 2. show the info message.
             */
            string infoMessage = TranslatedString(ConfigSettings.LanguageSettings, "INFO:  Please minimize this program (this black window), but do not close (quit) this program. Otherwise, your practice administration will also be limited: \n*You will not be able to open the patient files.\n*You would not be able to write a letter concerning a patient.\n*You would no longer be able to print a KG label.\n*You would no longer be able to print or display an invoice on the screen.\n- Do not pin this program to the taskbar. ", "HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster), aber schliessen (beenden) Sie dieses Programm nicht. Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:\n*Sie könnten die Patientendossiers nicht mehr öffnen.\n*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben.\n*Sie könnten keine KG-Etikette mehr drucken.\n*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen.\n- Heften Sie dieses Programm nicht an der Taskleiste an. ", "INFO : Veuillez minimiser ce programme (cette fenêtre noire), mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :\n*Vous ne pourrez plus ouvrir les dossiers des patients.\n*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient.\n*Vous ne pourrez plus imprimer d'étiquette KG.\n*Vous ne pourrez plus imprimer ou afficher une facture à l'écran.\n- N'épinglez pas ce programme à la barre des tâches. ", "INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:\n*Non sareste più in grado di aprire i file dei pazienti.\n*Non saresti in grado di scrivere una lettera riguardante un paziente.\n*Non sareste più in grado di stampare un'etichetta KG.\n*Non sarà più possibile stampare o visualizzare una fattura sullo schermo.\n- Non appuntate questo programma sulla barra delle applicazioni. ", "ИНФО: Пожалуйста, сверните эту программу (это черное окно), но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:\n*Вы больше не сможете открывать файлы пациентов.\n*Вы не сможете написать письмо, касающееся пациента.\n*Вы больше не сможете печатать этикетку KG.\n*Вы больше не сможете распечатать или отобразить счет-фактуру на экране.\n- Не закрепляйте эту программу на панели задач. ");
            // The console line shows the built-in version as Defaults.currentExeVersion and
            // Defaults.expectedSubVersion joined by a dot, the same pair checkFileVersion compares
            // file names with.
            Console.WriteLine(ConfigSettings.WEB_APP_NAMESettings + " Version: " + Defaults.currentExeVersion + "." + Defaults.expectedSubVersion + "\n\n" + infoMessage);
            // -1 cannot equal any two-digit sub version, so the first message for each version
            // case is always shown.
            int previouslyProcessedSubVersion = -1;
            DirectoryInfo di = new DirectoryInfo(ConfigSettings.DownloadPathSettings);  //set the directory to evaluate on DownloadPath

            // The wildcard asks for one, three, two, nine and eight characters separated by
            // underscores, then anything, then the WEB_APP_NAME extension. Descending name order
            // puts the type letters W, L, G, F, E, B in that sequence and, within a type, higher
            // versions first, e.g. W_012_05 before W_012_03.
            FileInfo[] files = di.GetFiles("?_???_??_?????????_????????*." + ConfigSettings.WEB_APP_NAMESettings).OrderByDescending(p => p.Name).ToArray();  //reverse order //get the files in my path

            // The list above was taken before this wait, so files that arrive during it are not
            // part of the clean-up below.
            Thread.Sleep(ConfigSettings.SpecialDelaySettings);// wait the special delay before looking at the files

            foreach (var file in files) //exclude old files
            {
                // Reads the sixth underscore-separated field of the name without extension; for
                // W_012_03_123456789_87654321_0 it is "0". A name without that sixth field gives
                // null and is kept.
                string millsecOfFileDownloaded = Path.GetFileNameWithoutExtension(file.ToString()).Split('_').ElementAtOrDefault(5);
                if (millsecOfFileDownloaded == "0") //a file that has been downloaded before the filedetector has been started has the milliseconds identifier "0", so we can delete it right away.
                {
                    WriteToLog(true, "filedetector started late than the vellatro file.", "", false);
                    WriteToLog(true, "we will not process old files.deleting it..." + ConfigSettings.DownloadPathSettings + "/" + file, "", false);
                    permanentDeleteOrRecycleBin(false, ConfigSettings.DownloadPathSettings + '/' + file.Name);  //deleting old downloaded

                }
            }
            /*
             * 3. delete a Z file left over from a previous run
             */

            if (File.Exists(Path.Combine(ConfigSettings.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + ConfigSettings.WEB_APP_NAMESettings)))
            {
                // The Z marker is Defaults.ZFilenameWithouExtension plus "." and WEB_APP_NAME in
                // the download folder. It is created when a B file is handed on, and while it
                // exists type B is left out of the name regex. The loop itself never deletes it,
                // so removing it here lets B files be handled again in this run.
                permanentDeleteOrRecycleBin(false, Path.Combine(ConfigSettings.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + ConfigSettings.WEB_APP_NAMESettings));//deleting old downloaded
            }

            /*
             * 5. check all files in the download directory
             * files that have been processed are kept in "blacklistedFiles" so as not to reprocess them
             */
            FileInfo[] blacklistedFiles = new FileInfo[] { };
            FileInfo[] files_ = new FileInfo[] { };

            // blacklistedFiles, declared just above, holds files already handed to the helper and
            // starts empty. Each pass lists the folder again, drops files already seen, and
            // forgets seen entries whose file has disappeared, so a later download with the same
            // full name is handled anew. The loop has no exit; only Environment.Exit in called
            // code or the console handler ends it.
            while (true)
            {
                FileInfo[] possibleWebAppZfiles = di.GetFiles("?_???_??_?????????_????????*." + ConfigSettings.WEB_APP_NAMESettings).OrderByDescending(p => p.Name).ToArray();  //reverse order
                // foreach walks the array it captured when it began, so reassigning
                // blacklistedFiles inside the body does not disturb the iteration.
                foreach (var blacklistedFile in blacklistedFiles)
                {
                    var matchedFile = possibleWebAppZfiles.FirstOrDefault(file => file.FullName == blacklistedFile.FullName);
                    if (matchedFile != null)
                        possibleWebAppZfiles = possibleWebAppZfiles.Where(file => file.FullName != blacklistedFile.FullName).ToArray();
                    else
                        blacklistedFiles = blacklistedFiles.Where(file => file.FullName != blacklistedFile.FullName).ToArray();
                }
                files_ = possibleWebAppZfiles;
                foreach (var downloadedFile in possibleWebAppZfiles)
                {
                    // Each candidate costs at least 100 ms here, so a pass over n candidates takes
                    // at least n × 100 ms before the size checks are added.
                    Thread.Sleep(100);
                    string typeMatchPattern = "";
                    string zFilePath = Path.Combine(ConfigSettings.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + ConfigSettings.WEB_APP_NAMESettings);
                    // While the Z marker exists, B is dropped from the accepted type letters;
                    // after one B file has been handed on, further B files wait until the marker
                    // is gone.
                    if (File.Exists(zFilePath))
                    {
                        typeMatchPattern = "L|F|W|E|G";
                    }
                    else
                    {
                        typeMatchPattern = "L|F|W|B|E|G";
                    }
                    WriteToLog(true, "(" + typeMatchPattern + ")_([0-9]{3})_([0-9]{2})_(([0-9]{9})_([0-9]{8})|([0-9]{9}_([0-9]{8})\\S+))(\\.)(" + ConfigSettings.WEB_APP_NAMESettings + ")$", "", false);
                    // The pattern is not anchored at the start, so only the tail must fit: a
                    // listed type letter, three digits, two digits, then either nine and eight
                    // digits, or nine digits, an underscore, eight digits and at least one more
                    // non-space character, then a dot and WEB_APP_NAME, matched case-sensitively.
                    // "W_012_03_123456789_87654321_5.App" takes the second form; a name starting
                    // with "X_" matches neither.
                    if (Regex.IsMatch(downloadedFile.ToString(), @"(" + typeMatchPattern + @")_([0-9]{3})_([0-9]{2})_(([0-9]{9})_([0-9]{8})|([0-9]{9}_([0-9]{8})\S+))(\.)(" + ConfigSettings.WEB_APP_NAMESettings + ")$"))
                    {
                        // Field 0 of the name is the type letter used for the size minimum and the
                        // B test.
                        string[] type = downloadedFile.Name.Split('_');
                        // While a sibling named exactly like the candidate plus ".part" exists,
                        // the candidate is skipped on this pass and looked at again later.
                        int partFileCount = (Directory.GetFiles(ConfigSettings.DownloadPathSettings, (downloadedFile.Name + ".part")).Length);
                        if (partFileCount == 0)
                        {
                            Int64 minimumFileSize = getMinimumFileSize(type[0]);
                            Int64 firstlengthOfFile = downloadedFile.Length;

                            WriteToLog(true, "file:" + downloadedFile + "---- filesize:" + firstlengthOfFile, "", false);
                            if (firstlengthOfFile >= minimumFileSize)
                            {
                                // The size is read twice, 131 ms apart, and a file is accepted
                                // only if it reached its minimum and did not grow in between.
                                // Example for B: 390 bytes is skipped; 500 then 520 is skipped
                                // until a later pass; 500 then 500 goes on.
                                Thread.Sleep(131);
                                // Length is cached by FileInfo; Refresh reads the size again.
                                downloadedFile.Refresh();
                                Int64 secondlengthOfFile = downloadedFile.Length;

                                WriteToLog(true, "filesize:" + firstlengthOfFile, "", false);
                                WriteToLog(true, "latest_filesize:" + secondlengthOfFile, "", false);
                                if (secondlengthOfFile <= firstlengthOfFile)
                                {
                                   
                                    string filenameWithoutPath = downloadedFile.Name;
                                    WriteToLog(true, "filenameWithoutPath:" + filenameWithoutPath.ToString(), "", false);
                                    string DownloadPathCombined = Path.Combine(ConfigSettings.DownloadPathSettings, filenameWithoutPath);
                                    WriteToLog(true, "entering isProcessAlways", "", false);
                                    // checkFileVersion can end the process here, so a file with a
                                    // different main version never reaches the helper; the same
                                    // name is passed both as the file and as the name without
                                    // path.
                                    checkFileVersion(ConfigSettings.WEB_APP_NAMESettings, Defaults.currentExeVersion, ref previouslyProcessedSubVersion, Defaults.expectedSubVersion, ConfigSettings.LanguageSettings, downloadedFile.Name, downloadedFile.Name, ConfigSettings.DownloadLinkSettings, ConfigSettings.DownloadPathSettings, ConfigSettings.DelayInMillisecondsSettings);
                                    bool done = false;
                                    // A B file is handed on only after the Z marker was created;
                                    // if creation fails, the file is neither dispatched nor marked
                                    // as seen, so the next pass tries again.
                                    if (type[0] == "B")
                                    {
                                        bool success = true;
                                        try
                                        {
                                            File.Create(Path.Combine(ConfigSettings.DownloadPathSettings, Defaults.ZFilenameWithouExtension + "." + ConfigSettings.WEB_APP_NAMESettings)).Close();
                                            WriteToLog(true, "SUCCESS: Creating File Z file :", "", false);
                                        }
                                        catch (Exception e)
                                        {
                                            success = false;
                                            WriteToLog(false, "ERROR: Creating File Z file :" + e.ToString(), "", true);
                                        }
                                        Thread.Sleep(100);
                                        if (success)
                                        {
                                            done = true;
                                        }
                                        else
                                        {
                                            done = false;
                                        }
                                    }
                                    else
                                    {
                                        done = true;
                                    }

                                    if (done)
                                    {
                                        callUnzipExe(ConfigSettings.WEB_APP_NAMESettings, filenameWithoutPath, DownloadPathCombined);
                                        // Stored as a FileInfo, but later passes compare by
                                        // FullName, so the fresh FileInfo of the next listing is
                                        // still recognised as seen.
                                        blacklistedFiles = blacklistedFiles.Concat(new[] { downloadedFile }).ToArray();

                                        Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-matching names are only logged at detail level and come back on
                        // every pass.
                        WriteToLog(true, "does not match the regex pattern. here, we do nothing:" + downloadedFile.ToString(), "", false);
                    }

                    // Only the files handed on are added to the seen list above. Files skipped for
                    // size, for a .part sibling or for failing the name regex are looked at again
                    // on the next pass.
                }

                // Pause between passes; with no candidates the folder is listed about ten times a
                // second.
                Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Test-extracts a zip into Application.StartupPath plus "\TestExtract___Temp" and
        /// secondRandomNumber, then removes both the zip and that folder, and returns only whether
        /// extraction succeeded; the extracted contents are discarded. An old folder of the same
        /// name is removed first, because ExtractToDirectory throws when a file it would write
        /// already exists. The zip is deleted whether or not extraction worked.
        /// </summary>
        private static bool extractFolders(String secondRandomNumber, string filename)
        {
            bool hasExtractSucceededAndDeleteZipFile = false;
            WriteToLog(true, "Entering extractFolders function", "", false);
            string zipPath = filename;
            WriteToLog(true, "ZipArchive Path:" + zipPath, "", false);
            string extractPath = Application.StartupPath + "\\TestExtract___Temp" + secondRandomNumber;
            if (Directory.Exists(extractPath))//check if folder is existing.
            {
                try//check if folder is deleted
                {
                    permanentDeleteOrRecycleBin(true, extractPath); //delete foler
                    WriteToLog(true, "Deleted Directory Path:" + extractPath, "", false);
                }
                catch (Exception e)//when fail to delete,
                {
                   WriteToLog(false, "ERROR: Deleting Directory Path:" + extractPath + " " + e.ToString(), "", true);
                }
            }

            try// check if folder is created
            {
                Directory.CreateDirectory(extractPath);
                WriteToLog(true, "Created Directory Path:" + extractPath, "", false);
            }
            catch (Exception e)
            {
                WriteToLog(false, "ERROR: Creating Directory Path:" + extractPath + " " + e.ToString(), "", true);
            }





            WriteToLog(true, "About to extract the zip file:" + zipPath, "", false);
            WriteToLog(true, "zipPath Exist: " + File.Exists(zipPath) + " about to extract. please wait.....", "", false);
            try
            {
                ZipFile.ExtractToDirectory(zipPath, extractPath);
                hasExtractSucceededAndDeleteZipFile = true;
            }
            catch (Exception e)
            {
                WriteToLog(false, "ZIP EXTRACTED DID NOT SUCCEED" + e.ToString(), "", true);
                hasExtractSucceededAndDeleteZipFile = false;
            }
            if (File.Exists(zipPath))
            {
                try
                {

                    permanentDeleteOrRecycleBin(false, zipPath);
                    WriteToLog(true, "ZIP DELETED", "", false);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "ZIP NOT DELETED: " + e.ToString(), "", true);
                }
            }
            if (Directory.Exists(extractPath))
            {

                permanentDeleteOrRecycleBin(true, extractPath);

            }
            return hasExtractSucceededAndDeleteZipFile;
        }

        /// <summary>
        /// Moves one downloaded file into Application.StartupPath under a short name after proving
        /// it can be unzipped. Field 0 is the type and field 3 the id; F files keep the
        /// WEB_APP_NAME extension and all others get ".zip", so "W_012_03_123456789_87654321.App"
        /// ends as W_123456789.zip. The steps: delete an earlier file of that name, copy the
        /// download into TempTestUnzipFolder plus the id, rename the copy there, test-extract it,
        /// and on success move the download to the final name.
        /// </summary>
        private static void ProcessFile(string DownloadPathCombined, string file_name, string LANServer, string LANServerSettings, string LabelPrinter, string LabelPrinterSettings, string OrangePaperBin, string OrangePaperBinSettings, string DownloadPath, string DownloadPathSettings, string LogFile, string LogFileSettings, string DelayInMilliseconds, int DelayInMillisecondsSettings, string WEB_APP_NAME, string WEB_APP_NAMESettings, string SUMEX_Dir, string SUMEX_DirSettings, int SpecialDelaySettings)
        {

            string numb = "";
            string[] broken_dotting;
            string web_env = "live";

            string[] brokenString = file_name.Split(new char[] { '_' });
            numb = brokenString[2];
            broken_dotting = numb.Split(new char[] { '.' });
            web_env = broken_dotting[0];
            WriteToLog(true, "Now Inside ProcessFile()", web_env, false);

            string[] tags = file_name.Split(new char[] { '_' });
            string extension = "";

            // Field 3 is the nine-digit id; splitting on '.' only changes it if that field carries
            // an extension.
            string[] id = tags[3].Split(new char[] { '.' });
            string id_sub = id[0];
            WriteToLog(true, "File: " + file_name, web_env, false);
            WriteToLog(true, "File Type: " + tags[0], web_env, false);
            if (tags[0] == "F")
            {
                extension = WEB_APP_NAMESettings;
                WriteToLog(true, "fileExtension: " + extension, web_env, false);
            }
            else
            {
                extension = "zip";
                WriteToLog(true, "fileExtension: " + extension, web_env, false);
            }
            //delete exes1
            if (File.Exists(Application.StartupPath + "\\" + tags[0] + "_" + id_sub + "." + extension))
            {
                WriteToLog(true, "file existing!!", web_env, false);
                try
                {
                    WriteToLog(true, "try delete!!", web_env, false);
                    // An earlier file with the final name is removed first, and the method then
                    // waits DelayInMillisecondsSettings before going on.
                    permanentDeleteOrRecycleBin(false, Application.StartupPath + "\\" + tags[0] + "_" + id_sub + "." + extension);
                    WriteToLog(true, "Deleting the existing file succeeded:" + Application.StartupPath + "\\" + tags[0] + "." + extension, web_env, false);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "Deleting the existing file failed:" + Application.StartupPath + "\\" + tags[0] + "." + extension + e.ToString(), web_env, true);
                }
                Thread.Sleep(DelayInMillisecondsSettings);
            }
            else
            {
                WriteToLog(true, "The file: " + Application.StartupPath + "\\" + tags[0] + "_" + id_sub + "." + extension + " is not existing so nothing to delete", web_env, false);
            }

            string delayLength = DownloadPathCombined;
            // The source size in bytes, which the copy loops below wait for.
            long length = new System.IO.FileInfo(delayLength).Length;
            long comparisonLength = 0;
            WriteToLog(true, "previous_file_length: " + Convert.ToString(length), "", false);

            string destinationPath = Application.StartupPath + "\\" + tags[0] + "_" + id_sub + "." + extension;
            string tempFolderWithFolderToCopy = Application.StartupPath + "\\TempTestUnzipFolder" + id_sub + "\\" + file_name.ToString();
            string tempFileToRenameFile = Application.StartupPath + "\\TempTestUnzipFolder" + id_sub + "\\" + tags[0] + "_" + id_sub + "." + extension;
            WriteToLog(true, "tempFolderToCopy: " + tempFolderWithFolderToCopy, "", false);
            WriteToLog(true, "DownloadPathCombined: " + DownloadPathCombined, "", false);
            // An existing temp folder is deleted; a missing one is created.
            if (Directory.Exists(Application.StartupPath + "\\TempTestUnzipFolder" + id_sub))
            {
                try
                {
                    permanentDeleteOrRecycleBin(true, Application.StartupPath + "\\TempTestUnzipFolder" + id_sub);
                    WriteToLog(true, "deleting existing TempTestUnzipFolder" + id_sub, "", false);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "ERROR: deleting the TempTestUnzipFolder" + id_sub + " " + e.ToString(), web_env, true);
                }
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(Application.StartupPath + "\\TempTestUnzipFolder" + id_sub);
                    WriteToLog(true, "creating TempTestUnzipFolder" + id_sub, "", false);
                }
                catch (Exception e)
                {
                    WriteToLog(false, "ERROR: creating the TempTestUnzipFolder" + id_sub + " " + e.ToString(), web_env, true);
                }

            }
            WriteToLog(true, "CopyFile:", "", false);
            // CopyFile returns at its first pending await, so the loop below polls the copy's
            // length every 77 ms until it equals the source length.
            CopyFile(DownloadPathCombined, tempFolderWithFolderToCopy);

            long temporarycopyFileSize = new System.IO.FileInfo(tempFolderWithFolderToCopy).Length;
            while (temporarycopyFileSize != length)
            {
                WriteToLog(true, "temporarycopyFileSize: " + temporarycopyFileSize, "", false);
                temporarycopyFileSize = new System.IO.FileInfo(tempFolderWithFolderToCopy).Length;
                Thread.Sleep(77);
            }

            // Same pattern for the rename inside the temp folder: MoveFile can return early, and
            // the loop waits until the renamed file's length equals the copy's.
            MoveFile(tempFolderWithFolderToCopy, tempFileToRenameFile);
            long tempFileToRenameFileSize = new System.IO.FileInfo(tempFileToRenameFile).Length;
            while (temporarycopyFileSize != tempFileToRenameFileSize)
            {
                WriteToLog(true, "tempFileToRenameFileSize: " + tempFileToRenameFileSize, "", false);
                tempFileToRenameFileSize = new System.IO.FileInfo(tempFileToRenameFile).Length;
                Thread.Sleep(77);
            }
            try
            {
                permanentDeleteOrRecycleBin(false, tempFolderWithFolderToCopy);
            }
            catch (Exception e)
            {
                WriteToLog(false, "ERROR: deleting the" + tempFolderWithFolderToCopy + " " + e.ToString(), web_env, true);
            }

            //extract
            bool extractSucceeded = extractFolders(id_sub, tempFileToRenameFile);
            // extractFolders has already deleted the renamed temp file, so only the temp folder
            // remains to remove here.
            if (extractSucceeded)
            {
                if (Directory.Exists(Application.StartupPath + "\\TempTestUnzipFolder" + id_sub))
                {
                    try
                    {
                        permanentDeleteOrRecycleBin(true, Application.StartupPath + "\\TempTestUnzipFolder" + id_sub);
                    }
                    catch (Exception e)
                    {
                        WriteToLog(false, "ERROR: deleting the" + Application.StartupPath + "\\TempTestUnzipFolder" + id_sub + " " + e.ToString(), web_env, true);
                    }
                }

                WriteToLog(true, "extractSucceeded: " + extractSucceeded, "", false);

                // The original download now moves to the final name, which takes it out of the
                // download folder and so out of future listings.
                MoveFile(DownloadPathCombined, destinationPath);


                // Waits, 40 ms per check, while the download still exists and the destination
                // length differs from the source length; comparisonLength starts at 0, so at least
                // one check runs while the source is still there.
                while (File.Exists(DownloadPathCombined) && comparisonLength != length)// wait until the file has been moved, also to prevent a deletion failure while the file still exists
                {
                    WriteToLog(true, "waiting until the file no longer exist in the download directory", "", false);
                    WriteToLog(true, "The file size is not yet the same. Previous size:" + length.ToString() + "current file size:" + comparisonLength.ToString(), web_env, false);
                    comparisonLength = new System.IO.FileInfo(destinationPath).Length;
                    Thread.Sleep(40);
                }
                WriteToLog(true, "We expect to have the same file size now and the file has bee moved successfully.", "", false);

                WriteToLog(true, "About to start oppening of exe:", "", false);

            }
            else
            {
                WriteToLog(false, "Trial unzipping did not succeeded.", "", true);
            }

            Thread.Sleep(DelayInMillisecondsSettings);
        }
        /// <summary>
        /// Windows calls this on a console control event such as Ctrl+C or closing the window.
        /// Whatever the event, it logs and exits with code -1, so the return statement is never
        /// reached.
        /// </summary>
        static bool ExitDetectorHandler(CtrlType sig)
        {
            WriteToLog(true, "Ending the FileDetector Process. The user clicked on the RED X icon on the upper right corner of the application. This means that VELLATRO files can no longer be processed.", "", true);
            exitSystem = true;
            WriteToLog(true, "ENDING: " + ConfigSettings.WEB_APP_NAMESettings + ".exe", "", true);
            Environment.Exit(-1);

            return true;
        }
        /// <summary>
        /// Startup order: single-instance check, console handler, environment and settings logging,
        /// unhandled-exception handler, clean-up, line-count check, then validation and the watch
        /// loop.
        /// </summary>
        private static void Main()
        {
            // check if there are other filedetector instances
            if (PriorProcess() != null)
            {
                // A second start from the same executable path quits silently here, before the
                // handler or any logging, leaving the first instance in charge.
                return;
            }
            _handler += new EventHandler(ExitDetectorHandler);
            // Registers the handler with Windows; true adds it to the process's list of handlers.
            SetConsoleCtrlHandler(_handler, true);
            // Its log calls run WriteToLog's config-file check, so a missing config file already
            // ends the process here with a box, before the explicit check below.
            getEnvironmentDetails();

            // These entries use alwaysLog, so the settings are written to log.txt whatever the
            // LogFile value.
            WriteToLog(true, "/*------config.txt settings:------*/", "", true);
            WriteToLog(true, "LANServerPath " + ConfigSettings.LANServerSettings, "", true);
            WriteToLog(true, "LabelPrinter " + ConfigSettings.LabelPrinterSettings, "", true);
            WriteToLog(true, "OrangePaperBin " + ConfigSettings.OrangePaperBinSettings, "", true);
            WriteToLog(true, "DownloadPath " + ConfigSettings.DownloadPathSettings, "", true);
            WriteToLog(true, "LogFile " + ConfigSettings.LogFileSettings, "", true);
            WriteToLog(true, "DelayInMilliseconds " + ConfigSettings.DelayInMillisecondsSettings, "", true);
            WriteToLog(true, "WEB_APP_NAME " + ConfigSettings.WEB_APP_NAMESettings, "", true);
            WriteToLog(true, "SUMEX_Dir " + ConfigSettings.SUMEX_DirSettings, "", true);
            WriteToLog(true, "Language " + ConfigSettings.LanguageSettings, "", true);
            WriteToLog(true, "DownloadLink " + ConfigSettings.DownloadLinkSettings, "", true);
            WriteToLog(true, "SpecialDelay " + ConfigSettings.SpecialDelaySettings, "", true);
            WriteToLog(true, "EsrPrint_Shift_Down_mm " + ConfigSettings.EsrPrint_Shift_Down_mmSettings, "", true);
            WriteToLog(true, "EsrPrint_Shift_Right_mm " + ConfigSettings.EsrPrint_Shift_Right_mmSettings, "", true);

            WriteToLog(true, "/*----------------------------------*/", "", true);
            if (File.Exists(Path.Combine(Application.StartupPath, ConfigSettings.configFilename)))//if config.txt is existing
            {
                WriteToLog(true, " ConfigSettings.configFilename is existing...", "", false);
                string generalMessage = "";
                // Registered only at this point, so an exception escaping getEnvironmentDetails
                // above is not covered. From here on, any uncaught exception is logged, shown in
                // a translated message, and the process exits with code 0.
                AppDomain.CurrentDomain.UnhandledException += (sender, arg) =>
                {
                    WriteToLog(false, ("Unhandled exception: " + arg.ExceptionObject), "", true);
                    // generalMessage is captured from Main, and the choice between the two texts
                    // is made when the exception occurs, so a paper-bin problem found during
                    // validation selects the second text.
                    if (respectConfigSettings) { generalMessage = TranslatedString(ConfigSettings.LanguageSettings, "ERROR: Sorry, something went wrong with the click you just made - or did you just log in from the main PC and the automatic backup didn't work ? - Please try again.", "FEHLER: Entschuldigung, etwas ging schief mit dem Klick, den Sie gerade gemacht haben - oder haben Sie soeben vom Haupt-PC aus eingeloggt, und der automatische Backup ging nicht ? - Bitte versuchen Sie es nochmals.", "ERREUR : Désolé, quelque chose a mal tourné avec le clic que vous venez de faire - ou vous venez de vous connecter depuis le PC principal et la sauvegarde automatique n'a pas fonctionné ? - Veuillez réessayer.", "ERRORE: Scusa, qualcosa è andato storto con il clic che hai appena fatto - o hai semplicemente effettuato l'accesso dal PC principale e il backup automatico non ha funzionato? - Per favore, riprovaci di nuovo.", "ОШИБКА: Простите, что-то пошло не так с кликом, который вы только что сделали, или вы просто вошли с главного компьютера и автоматическое резервное копирование не сработало? - Пожалуйста, попробуйте еще раз."); }
                    else { generalMessage = TranslatedString(ConfigSettings.LanguageSettings, "ERROR: Sorry, something went wrong with the click you just made. Did you just make some changes with your printer? Or did you transferred into another office? - Please try again.", "FEHLER: Entschuldigung, etwas ging schief mit dem Klick, den Sie gerade gemacht haben - oder haben Sie soeben vom Haupt-PC aus eingeloggt, und der automatische Backup ging nicht ? - Bitte versuchen Sie es nochmals.", "ERREUR : Désolé, quelque chose a mal tourné avec le clic que vous venez de faire - ou vous venez de vous connecter depuis le PC principal et la sauvegarde automatique n'a pas fonctionné ? - Veuillez réessayer.", "ERRORE: Scusa, qualcosa è andato storto con il clic che hai appena fatto - o hai semplicemente effettuato l'accesso dal PC principale e il backup automatico non ha funzionato? - Per favore, riprovaci di nuovo.", "ОШИБКА: Простите, что-то пошло не так с кликом, который вы только что сделали, или вы просто вошли с главного компьютера и автоматическое резервное копирование не сработало? - Пожалуйста, попробуйте еще раз."); }
                    System.Windows.Forms.MessageBox.Show(generalMessage);
                    Environment.Exit(0);
                };
                WriteToLog(true, "START", "", false);
                // Runs before the line-count check and validation. The handler above is already in
                // place, so a failed deletion ends the process with the translated message.
                deleteAllExtractedFolderAndZipFiles();
                // Thirteen entries match the indexes 0 to 12 used by validation and the thirteen
                // settings passed to the helper; one entry more or fewer ends the process here.
                var numberOfConfigLines = 13;
                if (ConfigSettings.configFile.Length != numberOfConfigLines)
                {
                    WriteToLog(false, "Invalid " + ConfigSettings.configFilename + " data. Expected to have " + numberOfConfigLines + " lines of settings. Please double check.", "", true);
                    System.Windows.Forms.MessageBox.Show("Invalid data : " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " data. Expected to have " + numberOfConfigLines + " lines of settings. You have a total of " + ConfigSettings.configFile.Length + "Please double check.");
                    Environment.Exit(0);
                }
            
                // checkConfigFileSettings checks the helper programs and ends in the watch loop
                // of WebAppFileChecker, which does not return normally.
                checkConfigFileSettings();
            }
            else
            {
                // Reached only if the config file vanished after the logging above, since every
                // earlier WriteToLog call already exits when it is missing.
                WriteToLog(false, "The " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " is not found", "", true);
                System.Windows.Forms.MessageBox.Show("The " + Application.StartupPath + "\\" + ConfigSettings.configFilename + " is not found");
                Environment.Exit(0);
            }

        }
    }

}
