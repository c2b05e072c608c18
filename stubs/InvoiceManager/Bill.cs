// Part of the stand-in for the invoice component (GENERALINVOICEREQUESTMANAGER450Lib): the data
// of one bill that the stand-in's request and result objects hold, read from generalInvoiceRequest
// 4.50 XML.
using System;
using System.Globalization;
using System.Xml;

namespace GENERALINVOICEREQUESTMANAGER450Lib
{
    /// <summary>
    /// Holds one bill's fields for the request and result objects here. Load fills them from a
    /// generalInvoiceRequest 4.50 file and leaves at their defaults any fields whose elements or
    /// attributes are absent.
    /// </summary>
    internal class Bill
    {
        internal const string Namespace = "http://www.forum-datenaustausch.ch/invoice";

        internal EsrType EsrType;
        internal string ParticipantNumber = "";
        internal string ReferenceNumber = "";
        internal string BankAccount = "";
        internal Address BankAddress;
        internal Address CreditorAddress;
        internal int PaymentPeriod;
        internal string Amount = "";
        internal YesNoType PrintCopyToGuarantor;
        internal YesNoType PrintAtIntermediate;
        internal string TrustCenter = "";
        internal string DebitorId = "";
        internal Address Debitor;
        internal SexType PatientSex;
        internal DateTime PatientBirthdate;
        internal string PatientSsn = "";
        internal Address Patient;
        internal RoleType Role;
        internal PlaceType Place;
        internal string RoleTitle = "";
        internal YesNoType IsStorno;
        internal YesNoType IsCopy;
        internal string Remark = "";

        internal Bill Copy()
        {
            return (Bill)MemberwiseClone();
        }

        /// <summary>
        /// Reads a generalInvoiceRequest 4.50 bill; throws when the document is not one.
        /// </summary>
        internal static Bill Load(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            XmlElement root = doc.DocumentElement;
            if (root.LocalName != "request" || root.NamespaceURI != Namespace)
            {
                throw new XmlException(file + " is not a generalInvoiceRequest 4.50 document.");
            }
            var bill = new Bill();
            XmlElement esr = Element(root, "esrQR") ?? Element(root, "esr9");
            if (esr != null)
            {
                string type = esr.GetAttribute("type");
                bill.EsrType = esr.LocalName == "esrQR" ? (type == "esrQRplus" ? EsrType.enEsrQRplus : EsrType.enEsrQR)
                                                        : (type == "16or27plus" ? EsrType.en9to16or27plus : EsrType.en9to16or27);
                bill.ParticipantNumber = esr.GetAttribute("participant_number");
                bill.ReferenceNumber = esr.GetAttribute("reference_number");
                bill.BankAccount = esr.GetAttribute("iban");
                bill.BankAddress = Address.FromParty(Element(esr, "bank"));
                bill.CreditorAddress = Address.FromParty(Element(esr, "creditor"));
            }
            XmlElement tiers = Element(root, "tiers_garant") ?? Element(root, "tiers_payant");
            if (tiers != null && tiers.HasAttribute("payment_period"))
            {
                // An xs:duration of days, such as P30D.
                bill.PaymentPeriod = Convert.ToInt32(tiers.GetAttribute("payment_period").Trim('P', 'D'), CultureInfo.InvariantCulture);
            }
            XmlElement balance = Element(root, "balance");
            if (balance != null)
            {
                bill.Amount = balance.GetAttribute("amount_due");
            }
            XmlElement processing = Element(root, "processing");
            if (processing != null)
            {
                bill.PrintCopyToGuarantor = YesNo(processing.GetAttribute("print_copy_to_guarantor"));
                bill.PrintAtIntermediate = YesNo(processing.GetAttribute("print_at_intermediate"));
                XmlElement via = Element(processing, "via");
                bill.TrustCenter = via == null ? "" : via.GetAttribute("via");
            }
            XmlElement payload = Element(root, "payload");
            if (payload != null)
            {
                bill.IsStorno = YesNo(payload.GetAttribute("storno"));
                bill.IsCopy = YesNo(payload.GetAttribute("copy"));
            }
            XmlElement debitor = Element(root, "debitor");
            if (debitor != null)
            {
                bill.DebitorId = debitor.GetAttribute("ean_party");
                bill.Debitor = Address.FromParty(debitor);
            }
            XmlElement patient = Element(root, "patient");
            if (patient != null)
            {
                bill.PatientSex = patient.GetAttribute("gender") == "female" ? SexType.enFemale : SexType.enMale;
                if (patient.HasAttribute("birthdate"))
                {
                    bill.PatientBirthdate = XmlConvert.ToDateTime(patient.GetAttribute("birthdate"), XmlDateTimeSerializationMode.Unspecified);
                }
                bill.PatientSsn = patient.GetAttribute("ssn");
                bill.Patient = Address.FromParty(patient);
            }
            return bill;
        }

        internal static XmlElement Element(XmlElement parent, string localName)
        {
            return parent.GetElementsByTagName(localName, Namespace)[0] as XmlElement;
        }

        internal static string Text(XmlElement parent, string localName)
        {
            XmlElement element = Element(parent, localName);
            return element == null ? "" : element.InnerText.Trim();
        }

        private static YesNoType YesNo(string value)
        {
            return value == "1" || value == "true" ? YesNoType.enYes : YesNoType.enNo;
        }
    }
}
