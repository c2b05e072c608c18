/*
 * Turns one comma-separated settings string into named fields by position: the constructor splits
 * it and assigns parts 0 to 12 in order, converting four of them to numbers.
 */
using System;

namespace ExternalLaboratory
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
            // No trimming or quoting is done, so a value containing a comma shifts every later
            // field, and fewer than 13 parts throws IndexOutOfRangeException.
            configSettings = configData.Split(',');
            LANServerSettings = configSettings[0];
            LabelPrinterSettings = configSettings[1];
            OrangePaperBinSettings = configSettings[2];
            DownloadPathSettings = configSettings[3];
            LogFileSettings = configSettings[4];
            // Non-numeric text throws FormatException here.
            DelayInMillisecondsSettings = Convert.ToInt32(configSettings[5]);
            WEB_APP_NAMESettings = configSettings[6];
            SUMEX_DirSettings = configSettings[7];
            LanguageSettings = configSettings[8];
            DownloadLinkSettings = configSettings[9];
            SpecialDelaySettings = Convert.ToInt32(configSettings[10]);
            // Parsing follows the current culture, but a comma decimal like "1,5" is split apart
            // at the Split above, so these values need a dot decimal.
            EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(configSettings[11]);
            EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(configSettings[12]);
        }
    }
}
