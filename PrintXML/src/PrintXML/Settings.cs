/*
 * Holds fixed defaults, printer state taken once from the default printer, and typed fields parsed
 * from a comma-separated config string. Static initializers run in declaration order on first use
 * of PrinterSettings, so each helper object exists before the fields that read it.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.Windows.Forms;




namespace PrintXML
{
    static class Defaults
	{
        public static string ZFilenameWithouExtension = "Z_999_99_999999999_99999999_9";
	}


	public class PrinterSettings
	{
		public static ArrayList PaperBins = new ArrayList();

		static System.Drawing.Printing.PrintDocument PrintDoc = new System.Drawing.Printing.PrintDocument();
		/// <summary>
		/// Needs PrintDoc above to be initialized first.
		/// </summary>
		public static System.Drawing.Printing.PaperSource GetAllPaperBins = PrintDoc.DefaultPageSettings.PaperSource;

		static System.Drawing.Printing.PrinterSettings oPS = new System.Drawing.Printing.PrinterSettings();
		public static string PrinterName = oPS.PrinterName;
		/// <summary>
		/// RawKind is the numeric id of the default paper source.
		/// </summary>
		public static int DefaultPrinterBin = oPS.DefaultPageSettings.PaperSource.RawKind;
		public static string PrinterTray = "";

	}

	//---- Map the config file values to internal variables -------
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

		/// <summary>
		/// Needs at least 13 comma-separated fields, or indexing throws IndexOutOfRangeException;
		/// extra fields are ignored and values are not trimmed.
		/// </summary>
		public ConfigSettings(string configData)
		{
			configSettings = configData.Split(',');
			LANServerSettings = configSettings[0];
			LabelPrinterSettings = configSettings[1];
			OrangePaperBinSettings = configSettings[2];
			DownloadPathSettings = configSettings[3];
			LogFileSettings = configSettings[4];
			// Non-numeric text throws FormatException.
			DelayInMillisecondsSettings = Convert.ToInt32(configSettings[5]);
			WEB_APP_NAMESettings = configSettings[6];
			SUMEX_DirSettings = configSettings[7];
			LanguageSettings = configSettings[8];
			DownloadLinkSettings = configSettings[9];
			SpecialDelaySettings = Convert.ToInt32(configSettings[10]);
			EsrPrint_Shift_Down_mmSettings = Convert.ToDouble(configSettings[11]);
			EsrPrint_Shift_Right_mmSettings = Convert.ToDouble(configSettings[12]);
		}
	}

}
