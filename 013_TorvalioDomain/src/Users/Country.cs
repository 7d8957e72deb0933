using System;

namespace Torvalio.Domain.Users
{
    /// <summary>
    /// One row of the country table, keyed by its two-letter CountryCode. Every field is a string,
    /// an int or a bool, so a shallow clone is a full copy.
    /// </summary>
    [Serializable]
    public class Country : ICloneable
    {
        private string _countryCode = string.Empty;
        private string _commonName = string.Empty;
        private string _formalName = string.Empty;
        private string _countryType = string.Empty;
        private string _countrySubType = string.Empty;
        private string _sovereignty = string.Empty;
        private string _capital = string.Empty;
        private string _currencyCode = string.Empty;
        private string _currencyName = string.Empty;
        private string _telephoneCode = string.Empty;
        private string _countryCode3 = string.Empty;
        private string _countryNumber = string.Empty;
        private string _internetCountryCode = string.Empty;
        private int _sortOrder = 0;
        private bool _enabled = true;

        public Country()
        {
        }

        public object Clone()
        {
            Country country = ( Country ) MemberwiseClone();
            return country;
        }

        public static Country Null
        {
            get { return NullCountry.Instance; }
        }

        /// <summary>
        /// Country.Null returns NullCountry.Instance, so check IsNull rather than comparing to
        /// null.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// Two-letter code, e.g. "US"; the key of the table.
        /// </summary>
        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }

        /// <summary>
        /// Name in list-sorting form, e.g. "Bahamas, The".
        /// </summary>
        public string CommonName
        {
            get { return _commonName; }
            set { _commonName = value; }
        }

        public string FormalName
        {
            get { return _formalName; }
            set { _formalName = value; }
        }

        public string CountryType
        {
            get { return _countryType; }
            set { _countryType = value; }
        }

        public string CountrySubType
        {
            get { return _countrySubType; }
            set { _countrySubType = value; }
        }

        /// <summary>
        /// The sovereign country of a dependency; empty for an independent state.
        /// </summary>
        public string Sovereignty
        {
            get { return _sovereignty; }
            set { _sovereignty = value; }
        }

        public string Capital
        {
            get { return _capital; }
            set { _capital = value; }
        }

        public string CurrencyCode
        {
            get { return _currencyCode; }
            set { _currencyCode = value; }
        }

        public string CurrencyName
        {
            get { return _currencyName; }
            set { _currencyName = value; }
        }

        public string TelephoneCode
        {
            get { return _telephoneCode; }
            set { _telephoneCode = value; }
        }

        /// <summary>
        /// Three-letter code, e.g. "USA".
        /// </summary>
        public string CountryCode3
        {
            get { return _countryCode3; }
            set { _countryCode3 = value; }
        }

        /// <summary>
        /// Three-digit numeric code kept as text so leading zeros stay, e.g. "004".
        /// </summary>
        public string CountryNumber
        {
            get { return _countryNumber; }
            set { _countryNumber = value; }
        }

        /// <summary>
        /// Top-level domain, e.g. ".us".
        /// </summary>
        public string InternetCountryCode
        {
            get { return _internetCountryCode; }
            set { _internetCountryCode = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
