/*
 * Holds the program's fixed constants, reads the machine's default printer and paper tray, and
 * loads settings from a tab-separated config file beside the executable. ConfigSettings fields
 * initialize in textual order on first access: the file is read, each of its first thirteen lines
 * is split at tabs, the second column loses its double quotes, and numeric entries are converted.
 * configSettingsValues then collects the parsed values in the same order as configSettingsLabels,
 * so equal indexes describe the same setting. A missing file, a short file or a line without a tab
 * makes that static initialization throw.
 */
using System.Windows.Forms;
using System;
using System.IO;
using Microsoft.VisualBasic;

namespace FileDetector
{
    internal static class Defaults
    {
        // Properties
        public static string patternToShowPrinterTrayName = "?";
        public static string argumentSeperator = " ";
        /// <summary>
        /// Same value as the classic Windows MAX_PATH length of 260 characters.
        /// </summary>
        public static int windowsPathNameLimit = 260;

        /// <summary>
        /// The delay range, 0 to 10000 ms, is kept as strings rather than numbers.
        /// </summary>
        public static string delayMaxLimit = "10000"; // ms
        public static string delayMinLimit = "0"; // ms

        /// <summary>
        /// Shift range in millimetres, from -50 to 50, also kept as strings.
        /// </summary>
        public static string shiftMaxLimit = "50"; // mm
        public static string shiftMinLimit = "-50"; // mm

        /// <summary>
        /// Kept as strings so leading zeros such as those in "010" and "03" survive.
        /// </summary>
        public static string currentExeVersion = "010";
        public static string expectedSubVersion = "03";

        public static string filedetectorVersion = " MAIN V088.2nd ";

        public static string[] allowedLanguages = new string[] { "EN", "DE", "IT", "FR", "RU" };


        public static string ZFilenameWithouExtension = "Z_999_99_999999999_99999999_9";
    }

    public class DefaultPrinterSettings
    {
        public string defaultPrinterTray;
        public string printerName;


        /// <summary>
        /// Reads the printer state at construction time, so each new instance reflects the default
        /// printer as it is at that moment.
        /// </summary>
        public DefaultPrinterSettings()
        {
            // Get default printerStuff (doesn't have to be a PDF and Tray would be "default" anyway)
            System.Drawing.Printing.PrintDocument p = new System.Drawing.Printing.PrintDocument();
            // RawKind is an integer paper source code, so the tray is stored as its decimal text
            // rather than a tray name.
            this.defaultPrinterTray = p.DefaultPageSettings.PaperSource.RawKind.ToString();

            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            // A freshly created PrinterSettings refers to the system default printer, so this is
            // the default printer's name.
            this.printerName = printerSettings.PrinterName;
        }
    }// END Class DefaultPrinterSettings

    internal static class ConfigSettings
    {
        public static string configFilename = "config.txt";

        /// <summary>
        /// Read once during static initialization; the path is the startup folder plus a backslash
        /// and config.txt.
        /// </summary>
        public static string[] configFile = System.IO.File.ReadAllLines(Application.StartupPath + "\\" + configFilename);
        /// <summary>
        /// Position matters: entry i names the setting expected on line i of the config file.
        /// </summary>
        public static string[] configSettingsLabels = new string[]{ "LANServerPath", // 0
                                                                    "LabelPrinter", // 1
                                                                    "OrangePaperBin", // 2
                                                                    "DownloadPath", // 3
                                                                    "LogFile", // 4          
                                                                    "DelayInMilliseconds", // 5
                                                                    "WEB_APP_NAME", // 6
                                                                    "SUMEX_Dir", // 7
                                                                    "Language", // 8
                                                                    "DownloadLink", // 9
                                                                    "SpecialDelay", //10
                                                                    "EsrPrint_Shift_Down_mm", //11
                                                                    "EsrPrint_Shift_Right_mm"}; //12


        //Properties

        public static string[] LANServer = configFile[0].Split('\t');
        /// <summary>
        /// Like the LANServer line, each split depends only on line position; the label text in
        /// column 0 is never compared with configSettingsLabels.
        /// </summary>
        public static string[] LabelPrinter = configFile[1].Split('\t');
        public static string[] OrangePaperBin = configFile[2].Split('\t');
        public static string[] DownloadPath = configFile[3].Split('\t');
        public static string[] LogFile = configFile[4].Split('\t');
        public static string[] DelayInMilliseconds = configFile[5].Split('\t');
        public static string[] WEB_APP_NAME = configFile[6].Split('\t');
        public static string[] SUMEX_Dir = configFile[7].Split('\t');
        public static string[] Language = configFile[8].Split('\t');
        public static string[] DownloadLink = configFile[9].Split('\t');
        public static string[] SpecialDelay = configFile[10].Split('\t');
        public static string[] EsrPrint_Shift_Down_mm = configFile[11].Split('\t');
        public static string[] EsrPrint_Shift_Right_mm = configFile[12].Split('\t');

        /// <summary>
        /// Column 1 is the value; Replace removes every double quote, not just the outer ones, so
        /// "\\server\share" in quotes becomes \\server\share.
        /// </summary>
        public static string LANServerSettings = LANServer[1].Replace("\"", "");
        public static string LabelPrinterSettings = LabelPrinter[1].Replace("\"", "");
        public static string OrangePaperBinSettings = OrangePaperBin[1].Replace("\"", "");
        public static string DownloadPathSettings = DownloadPath[1].Replace("\"", "");
        public static string LogFileSettings = LogFile[1].Replace("\"", "");
        /// <summary>
        /// Convert.ToInt32 throws a FormatException for text such as "abc" or "1.5", which surfaces
        /// as a type initialization failure.
        /// </summary>
        public static int DelayInMillisecondsSettings = Convert.ToInt32(DelayInMilliseconds[1].Replace("\"", ""));
        public static string WEB_APP_NAMESettings = WEB_APP_NAME[1].Replace("\"", "");
        public static string SUMEX_DirSettings = SUMEX_Dir[1].Replace("\"", "");
        public static string LanguageSettings = Language[1].Replace("\"", "");
        public static string DownloadLinkSettings = DownloadLink[1].Replace("\"", "");
        public static int SpecialDelaySettings = Convert.ToInt32(SpecialDelay[1].Replace("\"", ""));
        public static double EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(EsrPrint_Shift_Down_mm[1].Replace("\"", ""));
        public static double EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(EsrPrint_Shift_Right_mm[1].Replace("\"", ""));


        /// <summary>
        /// Numbers are turned back into text with ToString, again under the current culture, so 2.5
        /// may appear as "2,5" here.
        /// </summary>
        public static string[] configSettingsValues = new string[]{LANServerSettings, //0
                                                                   LabelPrinterSettings, //1
                                                                   OrangePaperBinSettings, //2
                                                                   DownloadPathSettings, //3
                                                                   LogFileSettings, //4
                                                                   DelayInMillisecondsSettings.ToString(), //5
                                                                   WEB_APP_NAMESettings, //6
                                                                   SUMEX_DirSettings, //7
                                                                   LanguageSettings, //8
                                                                   DownloadLinkSettings, //9
                                                                   SpecialDelaySettings.ToString(), //10
                                                                   EsrPrint_Shift_Down_mmSettings.ToString(), //11
                                                                   EsrPrint_Shift_Right_mmSettings.ToString()}; //12

    }
}
