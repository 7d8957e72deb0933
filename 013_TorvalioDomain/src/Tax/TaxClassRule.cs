/*
 * Holds one tax-rate rule of a tax class, keyed by country, state and ZIP code, each with a flag
 * marking it as a default. It is a plain data holder with settable properties. A shared
 * null-object subclass, whose IsNull is true, is used where no rule exists.
 */
using Torvalio.Domain;

namespace Torvalio.Domain.Tax
{
    public class TaxClassRule
    {
        /// <summary>
        /// Returns the single shared NullTaxClassRule, so callers can test IsNull instead of
        /// comparing with null.
        /// </summary>
        public static TaxClassRule Null
        {
            get { return NullTaxClassRule.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// The IDs start as "0" and the codes start empty until they are assigned.
        /// </summary>
        string _taxClassRuleID = "0";
        string _taxClassID = "0";
        string _countryCode = string.Empty;
        string _stateCode = string.Empty;
        string _zipCode = string.Empty;
        decimal _taxRate = 0;
        /// <summary>
        /// All three default flags start true on a new rule.
        /// </summary>
        bool _isDefaultCountry = true;
        bool _isDefaultState = true;
        bool _isDefaultZip = true;

        public string TaxClassRuleID
        {
            get { return _taxClassRuleID; }
            set { _taxClassRuleID = value; }
        }

        public string TaxClassID
        {
            get { return _taxClassID; }
            set { _taxClassID = value; }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }

        public string StateCode
        {
            get { return _stateCode; }
            set { _stateCode = value; }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; }
        }

        public decimal TaxRate
        {
            get { return _taxRate; }
            set { _taxRate = value; }
        }

        public bool IsDefaultCountry
        {
            get { return _isDefaultCountry; }
            set { _isDefaultCountry = value; }
        }

        public bool IsDefaultState
        {
            get { return _isDefaultState; }
            set { _isDefaultState = value; }
        }

        public bool IsDefaultZip
        {
            get { return _isDefaultZip; }
            set { _isDefaultZip = value; }
        }
    }

    public class NullTaxClassRule : TaxClassRule
    {
        /// <summary>
        /// The private constructor keeps Instance as the only NullTaxClassRule.
        /// </summary>
        private NullTaxClassRule()
        {
        }

        /// <summary>
        /// Created eagerly when the type is initialised.
        /// </summary>
        static TaxClassRule _instance = new NullTaxClassRule();

        public static TaxClassRule Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
