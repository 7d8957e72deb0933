/*
 * One tier of a by-weight shipping table: an upper weight bound and the price charged for weights
 * up to it, tied to a shipping option by ShippingID. ByWeightShippingMethod picks the first tier
 * whose bound covers the cart's weight.
 */
using System;
using Torvalio.Domain;

namespace Torvalio.Domain.Shipping
{
    public class ShippingWeightRate : ICloneable
    {
        public const double MaxWeight = 999999;

        string _shippingWeightRateID = "0";
        string _shippingID = "0";
        /// <summary>
        /// This is an inclusive bound, so a weight exactly equal to it falls in this tier.
        /// </summary>
        double _toWeight = 0;
        decimal _weightRate = 0;

        #region ICloneable Members

        /// <summary>
        /// Every field is a string or a value type, so the shallow copy shares nothing mutable with
        /// the original.
        /// </summary>
        public object Clone()
        {
            ShippingWeightRate newShippingWeightRate = ( ShippingWeightRate ) MemberwiseClone();
            return newShippingWeightRate;
        }

        #endregion

        public string ShippingWeightRateID
        {
            set { _shippingWeightRateID = value; }
            get { return _shippingWeightRateID; }
        }

        public string ShippingID
        {
            set { _shippingID = value; }
            get { return _shippingID; }
        }

        public double ToWeight
        {
            set { _toWeight = value; }
            get { return _toWeight; }
        }

        public decimal WeightRate
        {
            set { _weightRate = value; }
            get { return _weightRate; }
        }
    }
}
