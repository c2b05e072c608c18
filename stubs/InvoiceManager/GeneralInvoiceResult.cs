// Stand-in for the invoice component's COM class GeneralInvoiceResult
// (GENERALINVOICEREQUESTMANAGER450Lib), a third-party Windows renderer and printer of Swiss
// invoice XML that cannot be had here. It gives back the data of a loaded or printed bill.
using System;

namespace GENERALINVOICEREQUESTMANAGER450Lib
{
    /// <summary>
    /// Passes back, through out parameters, the fields of the Bill it was built with. Each getter
    /// returns true, and GetEsrQR gives the same values as GetEsr.
    /// </summary>
    public class GeneralInvoiceResult
    {
        private readonly Bill bill;

        internal GeneralInvoiceResult(Bill bill)
        {
            this.bill = bill;
        }

        public bool GetEsr(out EsrType peEsrType, out string pbstrParticipantNumber, out string pbstrReferenceNumber, out string pbstrBankAccount, out Address ppIBankAddress, out Address ppICreditorAddress, out int plPaymentPeriod)
        {
            peEsrType = bill.EsrType;
            pbstrParticipantNumber = bill.ParticipantNumber;
            pbstrReferenceNumber = bill.ReferenceNumber;
            pbstrBankAccount = bill.BankAccount;
            ppIBankAddress = bill.BankAddress;
            ppICreditorAddress = bill.CreditorAddress;
            plPaymentPeriod = bill.PaymentPeriod;
            return true;
        }

        public bool GetEsrQR(out EsrType peEsrType, out string pbstrParticipantNumber, out string pbstrReferenceNumber, out string pbstrBankAccount, out Address ppIBankAddress, out Address ppICreditorAddress, out int plPaymentPeriod)
        {
            return GetEsr(out peEsrType, out pbstrParticipantNumber, out pbstrReferenceNumber, out pbstrBankAccount, out ppIBankAddress, out ppICreditorAddress, out plPaymentPeriod);
        }

        public bool GetProcessing(out YesNoType pePrintCopyToGuarantor, out YesNoType pePrintAtIntermediate, out string pbstrTrustCenter)
        {
            pePrintCopyToGuarantor = bill.PrintCopyToGuarantor;
            pePrintAtIntermediate = bill.PrintAtIntermediate;
            pbstrTrustCenter = bill.TrustCenter;
            return true;
        }

        public bool GetPatient(out SexType peSexType, out DateTime pdBirthdate, out string pbstrSSN, out Address ppIAddress)
        {
            peSexType = bill.PatientSex;
            pdBirthdate = bill.PatientBirthdate;
            pbstrSSN = bill.PatientSsn;
            ppIAddress = bill.Patient;
            return true;
        }
    }
}
