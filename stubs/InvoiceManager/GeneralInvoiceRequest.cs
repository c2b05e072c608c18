// Stand-in for the invoice component's COM class GeneralInvoiceRequest
// (GENERALINVOICEREQUESTMANAGER450Lib), a third-party Windows renderer and printer of Swiss
// invoice XML that cannot be had here. It holds the bill that the next Print renders; each setter
// replaces what it names.
using System;

namespace GENERALINVOICEREQUESTMANAGER450Lib
{
    /// <summary>
    /// Each setter stores its arguments straight into its Bill, replacing the earlier values, and
    /// returns true without checking them. SetEsrQR does exactly what SetEsr does.
    /// </summary>
    public class GeneralInvoiceRequest
    {
        internal Bill Bill = new Bill();

        public bool SetEsr(EsrType eEsrType, string bstrParticipantNumber, string bstrReferenceNumber, string bstrBankAccount, Address pIBankAddress, Address pICreditorAddress, int lPaymentPeriod)
        {
            Bill.EsrType = eEsrType;
            Bill.ParticipantNumber = bstrParticipantNumber;
            Bill.ReferenceNumber = bstrReferenceNumber;
            Bill.BankAccount = bstrBankAccount;
            Bill.BankAddress = pIBankAddress;
            Bill.CreditorAddress = pICreditorAddress;
            Bill.PaymentPeriod = lPaymentPeriod;
            return true;
        }

        public bool SetEsrQR(EsrType eEsrType, string bstrParticipantNumber, string bstrReferenceNumber, string bstrBankAccount, Address pIBankAddress, Address pICreditorAddress, int lPaymentPeriod)
        {
            return SetEsr(eEsrType, bstrParticipantNumber, bstrReferenceNumber, bstrBankAccount, pIBankAddress, pICreditorAddress, lPaymentPeriod);
        }

        public bool SetRequest(RoleType eRoleType, PlaceType ePlaceType, string bstrRoleTitle, YesNoType eIsStorno, YesNoType eIsCopy, string bstrRemark)
        {
            Bill.Role = eRoleType;
            Bill.Place = ePlaceType;
            Bill.RoleTitle = bstrRoleTitle;
            Bill.IsStorno = eIsStorno;
            Bill.IsCopy = eIsCopy;
            Bill.Remark = bstrRemark;
            return true;
        }

        public bool SetProcessing(YesNoType ePrintCopyToGuarantor, YesNoType ePrintAtIntermediate, string bstrTrustCenter)
        {
            Bill.PrintCopyToGuarantor = ePrintCopyToGuarantor;
            Bill.PrintAtIntermediate = ePrintAtIntermediate;
            Bill.TrustCenter = bstrTrustCenter;
            return true;
        }

        public bool SetDebitor(string bstrDebitorId, Address pIAddress)
        {
            Bill.DebitorId = bstrDebitorId;
            Bill.Debitor = pIAddress;
            return true;
        }
    }
}
