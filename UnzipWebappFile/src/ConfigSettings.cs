/*
 * Parses one comma-separated settings string into typed public fields. Thirteen values are read by
 * position in a fixed order, so a comma inside a value shifts every later field. Each instance
 * also draws a random number, which the program writes into every log line so that lines from
 * separate runs appending to the same log.txt can be told apart.
 */
using System;

namespace UnzipWebappFile
{
    public class ConfigSettings
    {
        #region Read Settings from config.txt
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
        public Double EsrPrint_Shift_Down_mmSettings;
        public Double EsrPrint_Shift_Right_mmSettings;
        public int ThreadNumber;
        #endregion
        public ConfigSettings(string configData)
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
            EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(configSettings[11]);
            EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(configSettings[12]);
            // Random.Next excludes its upper bound, so the value lies in 10000..99998.
            ThreadNumber = new Random().Next(10000, 99999);
        }
    }
}
