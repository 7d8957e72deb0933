/*
 * One tier of a discount group: the highest item count it covers (ToItems), with a percentage and
 * a fixed amount, one of which applies depending on the owning group's DiscountType.
 */
using System.Xml.Serialization;

namespace Torvalio.Domain.Discounts
{
    public class DiscountRule
    {
        public const int MaxNumberOfItems = 999999;

        private string _discountRuleID = "0";
        private string _discountGroupID = "0";
        private int _toItems;
        private double _percentage;
        private decimal _amount;

        #region Accesor

        public string DiscountRuleID
        {
            get { return _discountRuleID; }
            set { _discountRuleID = value; }
        }

        public string DiscountGroupID
        {
            get { return _discountGroupID; }
            set { _discountGroupID = value; }
        }

        public int ToItems
        {
            get { return _toItems; }
            set { _toItems = value; }
        }

        public double Percentage
        {
            get { return _percentage; }
            set { _percentage = value; }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        #endregion

        public string FormatAmountText()
        {
            // Looks up the owning group on every call to decide the format. A percentage of 15
            // renders as "15%"; otherwise Amount uses "n2", so 2.5 renders as "2.50" in a culture
            // with a dot decimal.
            DiscountGroup discountGroup = DataAccessContext.DiscountGroupRepository.GetOne( DiscountGroupID );
            if ( discountGroup.DiscountType == DiscountGroup.DiscountTypeEnum.Percentage )
                return Percentage.ToString() + "%"; ;
            return Amount.ToString( "n" + 2 );
        }
    }
}
