/*
 * Base for payment methods. Subclasses supply Name, while the payment option, secondary name and
 * purchase order number are settable on every instance. A shared null object is reached through
 * PaymentMethod.Null and recognized by IsNull.
 */
using System;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Summary description for PaymentMethod.
    /// </summary>

    public abstract class PaymentMethod
    {
        #region Private Fields

        private PaymentOption _paymentOption;
        /// <summary>
        /// Secondary name and PO number start empty, not null, so FullName falls back to Name until
        /// a secondary name is set.
        /// </summary>
        private string _secondaryName = String.Empty;
        private string _poNumber = String.Empty;

        #endregion

        #region Constructor

        public PaymentMethod()
        {
        }

        #endregion

        #region Public Abstract Properties

        public abstract string Name
        {
            get;
        }

        #endregion

        #region Public NULL Objects Route

        public static PaymentMethod Null
        {
            get { return NullPaymentMethod.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        #endregion

        #region Public Properties

        public PaymentOption PaymentOption
        {
            get { return _paymentOption; }
            set { _paymentOption = value; }
        }

        public virtual string SecondaryName
        {
            get { return _secondaryName; }
            set { _secondaryName = value; }
        }

        public virtual string FullName
        {
            get
            {
                // Example: Name "Purchase Order" with SecondaryName "Net 30" gives "Purchase Order
                // (Net 30)"; a null or empty secondary name gives just the Name.
                if( String.IsNullOrEmpty( SecondaryName ) )
                    return Name;
                else
                    return Name + " (" + SecondaryName + ")";
            }
        }

        public virtual string PONumber
        {
            get { return _poNumber; }
            set { _poNumber = value; }
        }
        #endregion
    }
}
