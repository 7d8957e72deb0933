/*
 * Holds one culture's display name and description for a payment option; CultureID is stored as a
 * string that defaults to "0", and both text fields start empty.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Payments
{
    public class PaymentOptionLocale : ILocale, ICloneable
    {
        #region Private

        private string _cultureID = "0";
        private string _displayName = string.Empty;
        private string _description = string.Empty;

        #endregion

        #region Public

        public PaymentOptionLocale()
        {
        }

        #region ILocale Members

        public string CultureID
        {
            get
            {
                return _cultureID;
            }

            set
            {
                _cultureID = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }


        #endregion

        /// <summary>
        /// A shallow MemberwiseClone yields an independent copy here because every field is an
        /// immutable string, so setting a property on one copy never changes the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
