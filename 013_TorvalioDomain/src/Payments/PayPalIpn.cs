/*
 * Holds a stored IPN response text together with its ID, reference ID, recurring-profile flag and
 * receive date, with a shared null object for the absent case. Callers test IsNull instead of
 * comparing with null, and PayPalIpn.Null returns the single NullPayPalIpn instance.
 */
using System;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Summary description for PayPalIpn.
    /// </summary>

    public class PayPalIpn : ICloneable
    {
        #region Private Fields

        private string _payPalIpnID = "0";
        private string _referenceID = "0";
        private bool _isRecurringProfileCreated = false;
        private string _ipnResponse = String.Empty;
        /// <summary>
        /// ReceiveDate defaults to today's date at midnight, captured when the object is
        /// constructed.
        /// </summary>
        private DateTime _receiveDate = DateTime.Today;        

        #endregion

        #region Constructor

        public PayPalIpn()
        {
        }

        #endregion

        #region Null Object

        public static PayPalIpn Null
        {
            get { return NullPayPalIpn.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        #endregion

        #region Public Properties

        public string PayPalIpnID
        {
            get { return _payPalIpnID; }
            set { _payPalIpnID = value; }
        }

        public string ReferenceID
        {
            get { return _referenceID; }
            set { _referenceID = value; }
        }

        public bool IsRecurringProfileCreated
        {
            get { return _isRecurringProfileCreated; }
            set { _isRecurringProfileCreated = value; }
        }

        public string IpnResponse
        {
            get { return _ipnResponse; }
            set { _ipnResponse = value; }
        }

        public DateTime ReceiveDate
        {
            get { return _receiveDate; }
            set { _receiveDate = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies every field. All of them are strings, a bool or a DateTime,
            // so the copy shares no mutable state. Cloning the null object yields another
            // NullPayPalIpn whose IsNull is still true.
            PayPalIpn clone = (PayPalIpn) this.MemberwiseClone();

            return clone;
        }

        #endregion
    }

    /// <summary>
    /// Summary description for NullPayPalIpn.
    /// </summary>

    public class NullPayPalIpn : PayPalIpn
    {
        #region Singleton

        /// <summary>
        /// Created once when the class is initialized; the private constructor stops other code
        /// from calling new.
        /// </summary>
        private static PayPalIpn _instance = new NullPayPalIpn();

        public static PayPalIpn Instance
        {
            get { return _instance; }
        }

        private NullPayPalIpn()
        {
        }

        #endregion

        #region Properties

        public override bool IsNull
        {
            get { return true; }
        }

        #endregion
    }
}
