/*
 * Holds one payment log record as settable string fields plus a timestamp, with a null object for
 * cases where no record exists. Callers check IsNull instead of comparing with null.
 * PaymentLog.Null returns the single shared NullPaymentLog, which differs only by reporting IsNull
 * as true.
 */
using System;

namespace Torvalio.Domain.Payments {
    public class PaymentLog : ICloneable {
        /// <summary>
        /// IDs default to the string "0", not empty or null, so a fresh instance carries "0" until
        /// one is assigned.
        /// </summary>
        private string _paymentLogID = "0";

        private string _orderID = "0";

        private DateTime _timeStamp = DateTime.Now;

        private string _paymentResponse = string.Empty;

        private string _paymentGateway = string.Empty;

        private string _paymentType = string.Empty;

        public PaymentLog() {
        }

        public static PaymentLog Null {
            get {
                // Returns the same object on every call, so all code using it sees any property
                // set on it.
                return NullPaymentLog.Instance;
            }
        }

        public virtual bool IsNull {
            get {
                return false;
            }
        }

        public string PaymentLogID {
            get {
                return _paymentLogID;
            }
            set {
                _paymentLogID = value;
            }
        }

        public string OrderID {
            get {
                return _orderID;
            }
            set {
                _orderID = value;
            }
        }

        public DateTime TimeStamp {
            get {
                return _timeStamp;
            }
            set {
                _timeStamp = value;
            }
        }

        public string PaymentResponse {
            get {
                return _paymentResponse;
            }
            set {
                _paymentResponse = value;
            }
        }

        public string PaymentGateway {
            get {
                return _paymentGateway;
            }
            set {
                _paymentGateway = value;
            }
        }

        public string PaymentType {
            get {
                return _paymentType;
            }
            set {
                _paymentType = value;
            }
        }

        public object Clone() {
            // MemberwiseClone keeps the runtime type, so cloning the null instance yields a new
            // NullPaymentLog that still reports IsNull as true. Every field is a string or a
            // DateTime, so the copy shares nothing mutable.
            PaymentLog clone = (PaymentLog)MemberwiseClone();
            return clone;
        }

    }

    public class NullPaymentLog : PaymentLog {

        private static PaymentLog _instance = new NullPaymentLog();

        private NullPaymentLog() {
        }

        public static PaymentLog Instance {
            get {
                return _instance;
            }
        }

        public override bool IsNull {
            get {
                return true;
            }
        }

    }

}
