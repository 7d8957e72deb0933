/*
 * Holds the shipping name for one culture ID. ShippingOption reads and writes ShippingName through
 * its locale collection.
 */
using System;
using Torvalio.Domain;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Shipping
{
    [Serializable]
    public class ShippingOptionLocale : ILocale, ICloneable
    {
        /// <summary>
        /// Starts as "0" and an empty name until a culture and a name are assigned.
        /// </summary>
        string _cultureID = "0";
        string _shippingName = string.Empty;

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string ShippingName
        {
            get { return _shippingName; }
            set { _shippingName = value; }
        }

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
