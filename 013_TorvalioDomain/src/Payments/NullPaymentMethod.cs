/*
 * The null-object form of PaymentMethod: one shared instance that reports IsNull true and returns
 * empty text for Name, SecondaryName and FullName.
 */
using System;
using Torvalio;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Used as a NULL pattern instead of null.  Name must be empty and IsNull must be
    /// true.
    /// </summary>
    public class NullPaymentMethod : PaymentMethod
    {
        private static NullPaymentMethod _instance = null;

        private NullPaymentMethod() { }

        public static NullPaymentMethod Instance
        {
            get
            {
                // Created on the first read of Instance and returned on every later read.
                if ( _instance == null )
                    _instance = new NullPaymentMethod();

                return _instance;
            }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        public override String Name
        {
            get { return String.Empty; }
        }

        public override String SecondaryName
        {
            get
            {
                return String.Empty;
            }
            // Assigned values are discarded, so SecondaryName always reads empty.
            set
            {
            }
        }

        public override String FullName
        {
            get { return String.Empty; }
        }
    }
}
