/*
 * Runs checkout payments for a cart through PaymentAppGateway, choosing between a plain service
 * and a subclass that handles recurring items. CreateNew returns the subclass when any cart group
 * is recurring. The base ProcessPayPalProUSPayment charges the first non-recurring group directly,
 * and only when the amount is positive. The override first posts one recurring request per
 * recurring group and records the reference IDs in RecurringPaymentResult. It then charges the
 * non-recurring group and removes that group's items from the cart if the charge fails. Both paths
 * start by clearing the shared PaymentErrors instance.
 */
using System.Collections.Generic;
using Torvalio.Domain.Orders;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.Shared.Utilities;
using com.paypal.sdk.services;
using com.paypal.sdk.util;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Domain.Payments
{
    public class ProcessPaymentService
    {
        private IHttpService _httpService;
        /// <summary>
        /// Exposed to subclasses so that recurring requests are posted through the same HTTP
        /// service as direct charges.
        /// </summary>
        protected IHttpService HttpService
        {
            get { return _httpService; }
        }

        public ProcessPaymentService( IHttpService httpService )
        {
            _httpService = httpService;
        }

        /// <summary>
        /// One recurring group is enough to choose the recurring service; an empty cart gives the
        /// base service.
        /// </summary>
        public static ProcessPaymentService CreateNew( IHttpService httpService, Cart shoppingCart )
        {
            foreach (CartItemGroup group in shoppingCart.SeparateCartItemGroups())
            {
                if (group.IsRecurring)
                    return new ProcessRecurringPaymentService( httpService );
            }

            return new ProcessPaymentService( httpService );
        }

        /// <summary>
        /// Returns the first non-recurring group in the order SeparateCartItemGroups yields them,
        /// or null when every group is recurring or there are none.
        /// </summary>
        protected CartItemGroup GetNonRecurringCartItemGroup( Cart cart )
        {
            foreach (CartItemGroup group in cart.SeparateCartItemGroups())
            {
                if (!group.IsRecurring)
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Calculates the total for just this group, builds the on-site payment XML for that total
        /// and posts it; returns true only when the gateway status is OK.
        /// </summary>
        protected bool ProcessDirectPayment( CheckoutDetails checkout, CartItemGroup cartItemGroup, Culture culture, Currency currency, Customer customer, string storefrontUrl, string ipAddress, out PaymentAppResult paymentResult )
        {
            OrderCalculator orderCalculator = new OrderCalculator();

            IList<CartItemGroup> cartItemGroupList = new List<CartItemGroup>();
            cartItemGroupList.Add( cartItemGroup );

            // Add merges the calculated amount with the promotion shipping and tax for the same
            // one-group list, so Total includes both.
            OrderAmount orderAmount = orderCalculator.Calculate( checkout, cartItemGroupList, customer ).
                Add( CartItemPromotion.CalculatePromotionShippingAndTax( checkout, cartItemGroupList, customer ) );

            PaymentAppGateway paymentGateway = new PaymentAppGateway( checkout );
            string responseText = paymentGateway.CreateOnWebsitePaymentXml( culture, orderAmount.Total, string.Empty, ipAddress, storefrontUrl, true );

            paymentResult = paymentGateway.PostCommand( HttpService, responseText, storefrontUrl );

            if (paymentResult.Status == PaymentAppResult.PaymentStatus.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool ProcessPayPalProUSPayment( decimal amount, Currency currency, Culture culture, CheckoutDetails checkout, Cart cart, Customer customer, string storefrontUrl, string ipAddress, out PaymentAppResult paymentResult, out RecurringPaymentResult recurringPaymentResult )
        {
            // Starts as true, so a zero or negative amount reports success without contacting the
            // gateway.
            bool isPaymentResult = true;

            PaymentErrors.Instance.Clear();
            paymentResult = new PaymentAppResult();
            recurringPaymentResult = new RecurringPaymentResult();

            string errorMessage = string.Empty;
            string paymentLog = string.Empty;

            CartItemGroup itemGroup = GetNonRecurringCartItemGroup( cart );

            if (amount > 0)
            {

                isPaymentResult = ProcessDirectPayment( checkout, itemGroup, culture, currency, customer, storefrontUrl, ipAddress, out paymentResult );

                errorMessage += paymentResult.ErrorMessage;
                paymentLog += paymentResult.PaymentLog;
            }
            return isPaymentResult;
        }
    }

    public class ProcessRecurringPaymentService : ProcessPaymentService
    {
        public ProcessRecurringPaymentService( IHttpService httpService )
            : base( httpService )
        {

        }


        /// <summary>
        /// Sends a recurring request for the group's first cart item only; on OK, the gateway
        /// reference ID is stored under that item's cart ID.
        /// </summary>
        private bool ProcessRecurringPayment( CartItemGroup cartItemGroup, CheckoutDetails checkout, Culture culture, Currency currency, Customer customer, string storefrontUrl, RecurringPaymentResult recurringPaymentResult, OrderAmountPackage orderAmountPackage, string ipAddress, bool isLastProduct, out string errorMessage, out string paymentLog )
        {
            ICartItem cartItem = cartItemGroup.CartItems[0];
            PaymentAppGateway paymentGateway = new PaymentAppGateway( checkout );
            string responseText = paymentGateway.CreateOnWebsiteRecurringPaymentXml( culture, currency, orderAmountPackage, cartItem, ipAddress, storefrontUrl, isLastProduct );

            PaymentAppResult paymentResult = paymentGateway.PostCommand( HttpService, responseText, storefrontUrl );

            paymentLog = paymentResult.PaymentLog;
            errorMessage = paymentResult.ErrorMessage;
            if (paymentResult.Status == PaymentAppResult.PaymentStatus.OK)
            {
                recurringPaymentResult.AddRecurringID( cartItem.CartItemID, paymentResult.ReferenceID );
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// True only when the cart has no non-recurring products and the running count has reached
        /// the recurring total. For example, with three recurring products and nothing else, the
        /// third one returns true.
        /// </summary>
        private bool IsLastProduct( Cart cart, int recurringProductCount )
        {
            if (!cart.ContainsNonRecurringProduct() && recurringProductCount == cart.NumberOfRecurringProduct())
            {
                return true;
            }
            return false;
        }

        private bool ProcessAllRecurringItems( Currency currency, Culture culture, CheckoutDetails checkout, Cart cart, Customer customer, string storefrontUrl, string ipAddress, out PaymentAppResult paymentResult, out RecurringPaymentResult recurringPaymentResult, out string errorMessage, out string paymentLog )
        {
            // index counts every group, recurring or not, so a failure is fatal only when it
            // happens in the cart's very first group.
            int index = 0;
            int recurringProductCount = 0;
            paymentResult = new PaymentAppResult();
            recurringPaymentResult = new RecurringPaymentResult();
            errorMessage = string.Empty;
            paymentLog = string.Empty;
            foreach (CartItemGroup group in cart.SeparateCartItemGroups())
            {
                if (group.IsRecurring)
                {
                    recurringProductCount++;
                    bool isLastProduct = IsLastProduct( cart, recurringProductCount );

                    OrderCalculator orderCalculator = new OrderCalculator();
                    OrderAmountPackage orderAmountPackage = orderCalculator.CalculatePackage( checkout, group, customer );
                    string tempErrorMessage;
                    string tempPaymentLog;
                    bool paymentResultSuccess = ProcessRecurringPayment( group, checkout, culture, currency, customer, storefrontUrl, recurringPaymentResult, orderAmountPackage, ipAddress, isLastProduct, out tempErrorMessage, out tempPaymentLog );
                    errorMessage = errorMessage + tempErrorMessage;
                    paymentLog = paymentLog + tempPaymentLog;
                    // A failure in the first group stops the whole run with a Fail result. A later
                    // failure only removes that group's first item from the cart and continues, so
                    // profiles already created remain.
                    if (!paymentResultSuccess)
                    {
                        if (index == 0)
                        {
                            paymentResult = new PaymentAppResult( PaymentAppResult.PaymentStatus.Fail, string.Empty, errorMessage, paymentLog, string.Empty );
                            return false;
                        }
                        else
                        {
                            // Delete recurring item in cart
                            ICartItem cartItem = group.CartItems[0];
                            cart.DeleteItem( cartItem.CartItemID );
                        }
                    }
                }
                index++;
            }
            return true;
        }

        public override bool ProcessPayPalProUSPayment( decimal amount, Currency currency, Culture culture, CheckoutDetails checkout, Cart cart, Customer customer, string storefrontUrl, string ipAddress, out PaymentAppResult paymentResult, out RecurringPaymentResult recurringPaymentResult )
        {
            bool isPaymentResult = true;

            PaymentErrors.Instance.Clear();
            paymentResult = new PaymentAppResult();
            recurringPaymentResult = new RecurringPaymentResult();

            string errorMessage = string.Empty;
            string paymentLog = string.Empty;
            bool isRecurringPaymentResult = true;

            // Recurring items go first; if they stop on a failure, no direct charge is attempted.
            isRecurringPaymentResult = ProcessAllRecurringItems( currency, culture, checkout, cart, customer, storefrontUrl, ipAddress, out paymentResult, out recurringPaymentResult, out errorMessage, out paymentLog );
            if (!isRecurringPaymentResult)
                return false;


            CartItemGroup itemGroup = GetNonRecurringCartItemGroup( cart );

            // A direct charge needs both a non-recurring group and a positive amount; otherwise
            // the method returns true once the recurring pass is done.
            if (itemGroup != null && amount > 0)
            {

                isPaymentResult = ProcessDirectPayment( checkout, itemGroup, culture, currency, customer, storefrontUrl, ipAddress, out paymentResult );

                if (!isPaymentResult)
                {
                    // delete all regular item in cart when payment failed.
                    foreach (ICartItem cartItem in itemGroup.CartItems)
                    {
                        cart.DeleteItem( cartItem.CartItemID );
                    }

                    // Puts a line break and a "Regular Product" label in front of the gateway
                    // error before adding it to PaymentErrors.
                    PaymentErrors.Instance.AddErrorMessage( "<br/>Regular Product : " + paymentResult.ErrorMessage );
                }
                errorMessage += paymentResult.ErrorMessage;
                paymentLog += paymentResult.PaymentLog;
            }
            return isPaymentResult;
        }

    }
}
