/*
 * Represents a tax class with rules keyed by country, state and zip, and picks the most specific
 * rule that matches an address. The rules are loaded from the repository on first use and kept for
 * the life of the object. When no rule applies, the rate is 0.
 */
using System;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Tax
{
    public class TaxClass
    {
        public const string RegularTaxClassID = "1";
        /// <summary>
        /// Has the same value as the default _taxClassID, so a new TaxClass carries this ID until
        /// it is set.
        /// </summary>
        public const string NonTaxClassID = "0";

        private IEntityList<TaxClassRule> _taxClassRule;

        private string _taxClassID = "0";
        private string _taxClassName = String.Empty;

        public static TaxClass Null
        {
            get { return NullTaxClass.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string TaxClassID
        {
            get { return _taxClassID; }
            set { _taxClassID = value; }
        }

        public string TaxClassName
        {
            get { return _taxClassName; }
            set { _taxClassName = value; }
        }

        /// <summary>
        /// Loads the rules once, on first access, using the current TaxClassID. Later changes in
        /// the repository, or to TaxClassID, are not picked up by this object.
        /// </summary>
        public IEntityList<TaxClassRule> TaxClassRule
        {
            get
            {
                if ( _taxClassRule == null )
                    _taxClassRule = new EntityList<TaxClassRule>( DataAccessContext.TaxClassRepository.GetTaxClassRulesByTaxClassID( TaxClassID ) );
                return _taxClassRule;
            }
        }

        public TaxClass()
        { }

        /// <summary>
        /// Makes five passes from most to least specific: country, state and zip; country and zip
        /// with an empty state; country and state with an empty zip; country alone; then a rule
        /// with all three fields empty. The first matching rule in list order wins. For example,
        /// for an address in CA, US with rules (US, "", "", 5) and (US, CA, "", 7), the third pass
        /// returns 7. Matches are exact, case-sensitive string comparisons.
        /// </summary>
        public double GetTaxRate(Address address)
        {
            for ( int i = 0; i < TaxClassRule.Count; i++ )
            {
                if ( TaxClassRule[i].CountryCode == address.Country &&
                     TaxClassRule[i].StateCode == address.State &&
                     TaxClassRule[i].ZipCode == address.Zip )
                {
                    return ConvertUtilities.ToDouble( TaxClassRule[i].TaxRate );
                }
            }
            for ( int i = 0; i < TaxClassRule.Count; i++ )
            {
                if ( TaxClassRule[i].CountryCode == address.Country &&
                     TaxClassRule[i].StateCode == string.Empty &&
                     TaxClassRule[i].ZipCode == address.Zip )
                {
                    return ConvertUtilities.ToDouble( TaxClassRule[i].TaxRate );
                }
            }
            for ( int i = 0; i < TaxClassRule.Count; i++ )
            {
                if ( TaxClassRule[i].CountryCode == address.Country &&
                     TaxClassRule[i].StateCode == address.State &&
                     TaxClassRule[i].ZipCode == string.Empty )
                {
                    return ConvertUtilities.ToDouble( TaxClassRule[i].TaxRate );
                }
            }
            for ( int i = 0; i < TaxClassRule.Count; i++ )
            {
                if ( TaxClassRule[i].CountryCode == address.Country &&
                     TaxClassRule[i].StateCode == string.Empty && 
                     TaxClassRule[i].ZipCode == string.Empty )
                {
                    return ConvertUtilities.ToDouble( TaxClassRule[i].TaxRate );
                }
            }
            for ( int i = 0; i < TaxClassRule.Count; i++ )
            {
                if ( TaxClassRule[i].CountryCode == string.Empty &&
                     TaxClassRule[i].StateCode == string.Empty && 
                     TaxClassRule[i].ZipCode == string.Empty )
                {
                    return ConvertUtilities.ToDouble( TaxClassRule[i].TaxRate );
                }
            }

            // Also reached when the class has no rules at all.
            return 0;
        }
    }
}
