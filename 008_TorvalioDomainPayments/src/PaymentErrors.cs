/*
 * Collects payment error messages per user in ASP.NET session state. Instance creates and stores
 * one collector on first access in a session, and AddErrorMessage appends to its text. Clear
 * removes the session entry, so the next Instance call starts an empty collector.
 */
using System;
using System.Web;

namespace Torvalio.Domain.Payments
{
    public class PaymentErrors
    {
        private string _errorMessage = String.Empty;
        private const string PaymentErrorsSessionName = "PaymentErrors_Instance";

        #region Property

        public static PaymentErrors Instance
        {
            get
            {
                if ( HttpContext.Current.Session[PaymentErrorsSessionName] == null )
                    HttpContext.Current.Session[PaymentErrorsSessionName] = new PaymentErrors();
                return (PaymentErrors)HttpContext.Current.Session[PaymentErrorsSessionName];
            }
        }

        #endregion

        public void Clear()
        {
            // Only the session entry is removed; a collector already held by a caller keeps its
            // text.
            HttpContext.Current.Session[PaymentErrorsSessionName] = null;
        }

        public void AddErrorMessage( string errorMessage )
        {
            // Messages are joined with "<br/>", e.g. "A" then "B" gives "Failed : A<br/>Failed :
            // B".
            if( _errorMessage.Length == 0 )
                _errorMessage = String.Format( "Failed : {0}", errorMessage );
            else
                _errorMessage += String.Format( "<br/>Failed : {0}", errorMessage );
        }

        public string GetErrorMessage
        {
            get { return _errorMessage; }
        }
    }
}
