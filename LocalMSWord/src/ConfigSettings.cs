/*
 * Parses one comma-separated configuration line into typed public fields, each read from a fixed
 * position. All parsing happens in the constructor, so the fields are set once at construction and
 * stay public and writable afterwards.
 */
using System;
using System.IO.Compression;
using Microsoft.VisualBasic;

namespace LocalMSWord
{
    public class ConfigSettings
    {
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


        public ConfigSettings(string configData)
        {
            // Splits on every comma with no quoting, so a value containing a comma shifts all
            // later positions. Fewer than 13 parts throws IndexOutOfRangeException, and extra
            // parts are ignored.
            configSettings = configData.Split(',');

            LANServerSettings = configSettings[0];
            LabelPrinterSettings = configSettings[1];
            OrangePaperBinSettings = configSettings[2];
            DownloadPathSettings = configSettings[3];
            LogFileSettings = configSettings[4];
            // Convert.ToInt32 throws FormatException for non-numeric text such as "500ms", though
            // surrounding spaces are accepted.
            DelayInMillisecondsSettings = Convert.ToInt32(configSettings[5]);
            WEB_APP_NAMESettings = configSettings[6];
            SUMEX_DirSettings = configSettings[7];
            LanguageSettings = configSettings[8];
            DownloadLinkSettings = configSettings[9];
            SpecialDelaySettings = Convert.ToInt32(configSettings[10]);
            // Uses the current culture's decimal separator. Because commas already split the
            // fields, "2.5" parses only under a culture that uses a period.
            EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(configSettings[11]);
            EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(configSettings[12]);


        }
    }
}
