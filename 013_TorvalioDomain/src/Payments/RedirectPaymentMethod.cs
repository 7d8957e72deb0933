/*
 * Base for payment methods that post form fields to a URL. Name comes from the assigned payment
 * option, and subclasses provide the target URL and the fields.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Summary description for RedirectPaymentMethod.
    /// </summary>
    
    public class RedirectPaymentMethod : PaymentMethod
    {
        #region Constructor

        public RedirectPaymentMethod()
        {
        }

        #endregion

        #region Public Properties

        public bool IsHiddenFieldUsingID
        {
            get { return false; }
        }

        public override string Name
        {
            // PaymentOption must be assigned before Name is read; a null option throws here.
            get { return PaymentOption.Name; }
        }

        #endregion

        #region Public Methdos
        
        public virtual string GetPostedUrl()
        {
            return String.Empty;
        }

        public virtual NameValueCollection CreatePostParameters( CheckoutDetails checkoutDetails, Culture culture, Currency currency, Cart shoppingCart, string storefrontUrl, string orderID, decimal orderTotal, WholesaleStatus wholesaleStatus, string ipAddress )
        {
            // The base version throws, so a subclass that posts, such as
            // PayPalRedirectPaymentMethod, overrides it.
            throw new Exception();
        }

        #endregion
    }
}
