/*
 * Serializable copy of a country record returned by the country list operation. Only CountryCode
 * must be present in an incoming message, and CountryService fills every one of these fields from
 * the domain Country.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.Countries
{
    [DataContract(Name = "CountryConstraints")]
    public class CountryConstraints
    {
        # region Public Copy Properties

        [DataMember(IsRequired = true)]
        public string CountryCode;
        [DataMember]
        public string CommonName;
        [DataMember]
        public string FormalName;
        [DataMember]
        public string CountryType;
        [DataMember]
        public string CountrySubType;
        [DataMember]
        public string Sovereignty;
        [DataMember]
        public string Capital;
        [DataMember]
        public string CurrencyCode;
        [DataMember]
        public string CurrencyName;
        [DataMember]
        public string TelephoneCode;
        [DataMember]
        public string CountryCode3;
        [DataMember]
        public string CountryNumber;
        [DataMember]
        public string InternetCountryCode;
        /// <summary>
        /// SortOrder and Enabled are value types, so when they are absent from a message they
        /// deserialize as 0 and false.
        /// </summary>
        [DataMember]
        public int SortOrder;
        [DataMember]
        public bool Enabled;
        # endregion
    }
}
