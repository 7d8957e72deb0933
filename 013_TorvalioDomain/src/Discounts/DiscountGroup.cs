/*
 * Holds a quantity-discount group and computes a discount from its tiered rules. The rules are
 * loaded from the repository on first use and cached. SelectRule picks the lowest ToItems tier
 * that the quantity fits under. GetDiscount applies that tier either as a percentage of the
 * subtotal or as a fixed amount per item, and never returns more than the subtotal. Null and
 * IsNull give a null-object for groups that are not found.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Torvalio.Base.Domain;

namespace Torvalio.Domain.Discounts
{
    public class DiscountGroup
    {
        private string _discountGroupID = "0";
        private string _groupName;
        private DiscountTypeEnum _discountType;
        private bool _productOptionDiscount;
        private IEntityList<DiscountRule> _discountRules;

        /// <summary>
        /// Orders rules by ToItems ascending, so SelectRule can stop at the first tier that fits.
        /// </summary>
        private class DiscountRuleComparer : IComparer<DiscountRule>
        {
            #region IComparer<DiscountRule> Members

            public int Compare( DiscountRule x, DiscountRule y )
            {
                return x.ToItems.CompareTo( y.ToItems );
            }

            #endregion
        }

        private DiscountRule SelectRule( int quantity )
        {
            // Sorts a copy, so the cached DiscountRules keep their own order. Example: tiers with
            // ToItems 10, 50 and 999999 and a quantity of 12 pick the 50 tier; a quantity above
            // every ToItems yields null.
            List<DiscountRule> ruleList = new List<DiscountRule>( DiscountRules );
            ruleList.Sort( new DiscountRuleComparer() );

            foreach( DiscountRule rule in ruleList )
            {
                if( quantity <= rule.ToItems )
                    return rule;
            }

            return null;
        }

        public enum DiscountTypeEnum
        {
            Percentage,
            Price
        }

        private decimal CalculatePercentDiscount( double percent, decimal subtotal )
        {
            // percent is a whole-number percentage: 10 on a subtotal of 80 gives 8.
            return subtotal * ( decimal )( percent / 100.0 );
        }

        private decimal CalcuateFixedDiscount( decimal fixedDiscountPerItem, int quantity )
        {
            return fixedDiscountPerItem * quantity;
        }       

        public string DiscountGroupID
        {
            get { return _discountGroupID; }
            set { _discountGroupID = value; }
        }

        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        public DiscountTypeEnum DiscountType
        {
            get { return _discountType; }
            set { _discountType = value; }
        }

        public bool ProductOptionDiscount
        {
            get { return _productOptionDiscount; }
            set { _productOptionDiscount = value; }
        }

        public static DiscountGroup Null
        {
            get { return NullDiscountGroup.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public IEntityList<DiscountRule> DiscountRules
        {
            get
            {
                // Loads once, using the DiscountGroupID current at first access; changing the ID
                // afterwards does not reload the rules.
                if ( _discountRules == null )
                {
                    _discountRules = new EntityList<DiscountRule>( DataAccessContext.DiscountGroupRepository.GetDiscountRulesByDiscountGroupID( DiscountGroupID ) );
                }
                return _discountRules;
            }
        }

        public static bool HasDiscountRule( string discountGroupID )
        {
            DiscountGroup discountGroup = DataAccessContext.DiscountGroupRepository.GetOne( discountGroupID );

            // The IsNull check runs first, so rules are never loaded for the null-object group.
            if ( discountGroup.IsNull || discountGroup.DiscountRules.Count <= 0 )
                return false;
            else
                return true;
        }

        public virtual decimal GetDiscount( int quantity, decimal subtotal )
        {
            DiscountRule rule = SelectRule( quantity );

            decimal amount;

            if ( rule != null )
            {
                if ( DiscountType == DiscountTypeEnum.Percentage )
                    amount = CalculatePercentDiscount( rule.Percentage, subtotal );
                else
                    amount = CalcuateFixedDiscount( rule.Amount, quantity );

                // Caps the discount at the subtotal: 5 per item for 4 items against a subtotal of
                // 15 gives 20, which is returned as 15.
                if ( amount > subtotal )
                    return subtotal;
                else
                    return amount;
            }

            // No tier fits the quantity, so there is no discount.
            return 0;
        }
    }
}
