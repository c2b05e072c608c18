// Stand-in for the invoice component's COM class GeneralInvoiceRequestManager
// (GENERALINVOICEREQUESTMANAGER450Lib), a third-party Windows renderer and printer of Swiss
// invoice XML that cannot be had here. LoadXML reads a generalInvoiceRequest 4.50 bill into the
// manager's request; Print renders that request plainly as text: it appends one line per call to
// printed.txt beside the programs.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace GENERALINVOICEREQUESTMANAGER450Lib
{
    public class GeneralInvoiceRequestManager
    {
        private const string PrintRecordFile = "printed.txt";

        public GeneralInvoiceRequest GeneralInvoiceRequest { get; private set; }

        public GeneralInvoiceRequestManager()
        {
            GeneralInvoiceRequest = new GeneralInvoiceRequest();
        }

        public bool LoadXML(string bstrInputFile, out string pbstrSchema, out GeneralInvoiceRequest ppIRequest, out GeneralInvoiceResult ppIResult)
        {
            try
            {
                Bill bill = Bill.Load(bstrInputFile);
                GeneralInvoiceRequest.Bill = bill;
                pbstrSchema = "generalInvoiceRequest_450.xsd";
                ppIRequest = GeneralInvoiceRequest;
                ppIResult = new GeneralInvoiceResult(bill.Copy());
                return true;
            }
            catch (Exception e) when (e is XmlException || e is IOException || e is FormatException)
            {
                pbstrSchema = "";
                ppIRequest = null;
                ppIResult = null;
                return false;
            }
        }

        public bool Print(string bstrTemplate, int lExcludeAttributes, YesNoType ePrintPreview, YesNoType eAddressRight, YesNoType eSortTimeTariff, string bstrSenderID, int lTimestamp, out GeneralInvoiceResult ppIResult)
        {
            return Print(bstrTemplate, lExcludeAttributes, ePrintPreview, eAddressRight, eSortTimeTariff, bstrSenderID, ref lTimestamp, out ppIResult);
        }

        public bool Print(string bstrTemplate, int lExcludeAttributes, YesNoType ePrintPreview, YesNoType eAddressRight, YesNoType eSortTimeTariff, string bstrSenderID, ref int plTimestamp, out GeneralInvoiceResult ppIResult)
        {
            Bill bill = GeneralInvoiceRequest.Bill;
            string record = string.Join("\t",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                bstrTemplate,
                "preview=" + (ePrintPreview == YesNoType.enYes ? "yes" : "no"),
                "debitor=" + (bill.Debitor == null ? "" : bill.Debitor.ToString()),
                "reference=" + bill.ReferenceNumber,
                "amount=" + bill.Amount,
                "title=" + DetailTitle(bstrTemplate));
            File.AppendAllText(Path.Combine(Application.StartupPath, PrintRecordFile), record + Environment.NewLine);
            ppIResult = new GeneralInvoiceResult(bill.Copy());
            return true;
        }

        /// <summary>
        /// The title line of the detail template in the component's folder (SUMEX_Dir of
        /// config.txt beside the programs), which the detail() print carries.
        /// </summary>
        private static string DetailTitle(string template)
        {
            string config = Path.Combine(Application.StartupPath, "config.txt");
            if (template != "detail()" || !File.Exists(config))
            {
                return "";
            }
            string sumexDir = File.ReadAllLines(config)[7].Split('\t')[1].Replace("\"", "");
            string detailTemplate = Path.Combine(sumexDir, "XmlManagers", "generalInvoiceRequestManager", "generalInvoiceRequest450_GR_Detail_dt.vps");
            if (!File.Exists(detailTemplate))
            {
                return "";
            }
            return File.ReadAllLines(detailTemplate).Where(line => line.StartsWith("title=")).Select(line => line.Substring(6)).FirstOrDefault() ?? "";
        }
    }
}
