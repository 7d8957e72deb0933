/*
 * Records, for one store ID, a payment option name and whether it is enabled, and can produce an
 * independent copy.
 */
using System;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Summary description for PaymentOptionStore.
    /// </summary>

    public class PaymentOptionStore : ICloneable
    {
        #region Private Fields

        private string _name = String.Empty;
        /// <summary>
        /// A new instance starts with an empty name, store ID "0" and disabled.
        /// </summary>
        private string _storeID = "0";
        private bool _isEnabled = false;

        #endregion

        #region Constructor

        public PaymentOptionStore()
        {
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone is enough for an independent copy because every field is a string or
            // a bool.
            PaymentOptionStore paymentOptionStore = (PaymentOptionStore) this.MemberwiseClone();

            return paymentOptionStore;
        }

        #endregion
    }
}
