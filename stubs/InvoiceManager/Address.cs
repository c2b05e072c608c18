// Stand-in for the invoice component's COM class Address (GENERALINVOICEREQUESTMANAGER450Lib),
// a third-party Windows renderer and printer of Swiss invoice XML that cannot be had here.
// It carries a name and a postal address from the loaded bill to the next Print.
using System.Xml;

namespace GENERALINVOICEREQUESTMANAGER450Lib
{
    public class Address
    {
        internal string Name = "";
        internal string Street = "";
        internal string ZipAndCity = "";

        /// <summary>
        /// The address of a bill's party element (debitor, patient, creditor, bank): its person's
        /// or company's name and its postal address; null when the element is missing.
        /// </summary>
        internal static Address FromParty(XmlElement party)
        {
            if (party == null)
            {
                return null;
            }
            return new Address
            {
                Name = (Bill.Text(party, "companyname") + " " + Bill.Text(party, "familyname") + " " + Bill.Text(party, "givenname")).Trim(),
                Street = Bill.Text(party, "street"),
                ZipAndCity = (Bill.Text(party, "zip") + " " + Bill.Text(party, "city")).Trim()
            };
        }

        public override string ToString()
        {
            return Name + ", " + Street + ", " + ZipAndCity;
        }
    }
}
