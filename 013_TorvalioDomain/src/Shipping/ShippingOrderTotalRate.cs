/*
 * Holds one bracket of an order-total shipping table: the highest order total the bracket covers
 * and the flat rate charged within it, tied to a shipping option by ShippingID.
 */
using System;

namespace Torvalio.Domain.Shipping
{
    public class ShippingOrderTotalRate : ICloneable
    {
        private string _shippingOrderTotalRateID = "0";
        private string _shippingID = "0";
        private decimal _toOrderTotal = (decimal) 0;
        private decimal _orderTotalRate = (decimal) 0;
        /// <summary>
        /// Largest order total a bracket bound is expected to reach; nothing in this class checks
        /// values against it.
        /// </summary>
        public const decimal MaxOrderTotal = 99999999999.99M;

        public ShippingOrderTotalRate()
        {
        }

        #region Properties

        public string ShippingOrderTotalRateID
        {
            get { return _shippingOrderTotalRateID; }
            set { _shippingOrderTotalRateID = value; }
        }

        public string ShippingID
        {
            get { return _shippingID; }
            set { _shippingID = value; }
        }

        public decimal ToOrderTotal
        {
            get { return _toOrderTotal; }
            set { _toOrderTotal = value; }
        }

        public decimal OrderTotalRate
        {
            get { return _orderTotalRate; }
            set { _orderTotalRate = value; }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone gives a shallow copy, which is enough because every field is a string or
        /// a decimal.
        /// </summary>
        public object Clone()
        {
            ShippingOrderTotalRate copy = (ShippingOrderTotalRate) this.MemberwiseClone();
            return copy;
        }
        #endregion
    }
}
