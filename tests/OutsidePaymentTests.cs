using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using com.paypal.sdk.services;
using com.paypal.sdk.util;
using GCheckout.Checkout;
using GCheckout.MerchantCalculation;
using PaymentAppStandIn;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Payments.Google;
using Torvalio.Domain.Payments.PayPalProExpress;
using Torvalio.Domain.Payments.PayPalProUS;
using Torvalio.Domain.Payments.SessionState;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.SystemServices;
using Torvalio.WebUI;
using Torvalio.WebUI.Orders;
using Xunit;
using Order = Torvalio.Domain.Orders.Order;

namespace Torvalio.Tests
{
    /// <summary>
    /// Payments on outside services, on a storefront cart. The payment services are stand-ins that
    /// decline until a test approves; the storefront's checkout pages, which are not in this
    /// repository, are played by PlaceOrder and RecordPayment.
    /// </summary>
    public class OutsidePaymentTests : IDisposable
    {
        /// <summary>
        /// Notify and return URLs are built from this base, as the asserts below show.
        /// </summary>
        private const string StorefrontUrl = "http://localhost/";
        /// <summary>
        /// The shop's payment calls go to this local application; its port is put in PaymentAppUrl.
        /// </summary>
        private readonly PaymentApp _paymentApp = new PaymentApp();
        private readonly Customer _customer;
        private readonly ShippingOption _shipping;

        public OutsidePaymentTests()
        {
            Storefront.BeginRequest();
            // The password holds "&" and "<" to show that they reach the request intact.
            Storefront.SetConfigs( "PaymentAppUrl", "127.0.0.1:" + _paymentApp.Port, "PaymentSSLEnabled", "False",
                "PaymentCurrency", "USD", "PayPalAPIUserName", "shop-api", "PayPalAPIPassword", "s&cret<",
                "PayPalAPISignature", "signature", "PayPalEnvironment", "sandbox" );
            _customer = Storefront.SaveCustomer();
            _shipping = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 0, 0, 0 );
        }

        public void Dispose()
        {
            // Approves and ApprovingBuyer are static, so they are reset here; otherwise the next
            // test would start approved.
            PaymentApp.Approves = false;
            NVPCallerServices.ApprovingBuyer = null;
            _paymentApp.Dispose();
        }

        private static Product AddToCart( string name, decimal price, int quantity )
        {
            Product product = Storefront.SaveProduct( Storefront.Unique( name ), price, 10, 0, "0" );
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( product ), quantity );
            return product;
        }

        private static Product AddPlanToCart()
        {
            Product plan = Storefront.SaveProduct( Storefront.Unique( "Plan" ), 10, 10, 0, "0" );
            // A monthly plan running for 12 cycles at price 10.
            plan.IsRecurring = true;
            plan.ProductRecurring = new ProductRecurring { RecurringInterval = 1, RecurringIntervalUnit = "Month", RecurringNumberOfCycles = 12 };
            plan = DataAccessContext.ProductRepository.Save( plan );
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( plan ), 1 );
            return plan;
        }

        private CheckoutDetails Checkout( string paymentOptionName )
        {
            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetShippingDetails( Storefront.Address( Storefront.StateTaxed ) );
            // Billing and shipping both use the taxed state.
            checkout.SetBillingDetails( Storefront.Address( Storefront.StateTaxed ), _customer.Email );
            checkout.SetShipping( ShippingFactory.CreateShipping( _shipping.ShippingID ) );
            checkout.SetPaymentMethod( DataAccessContext.PaymentOptionRepository.GetOne( Storefront.Culture, paymentOptionName ).CreatePaymentMethod() );
            // Sent to the payment application as the Token element.
            checkout.PaymentToken = "card-4111";
            return checkout;
        }

        private bool PayByCard( out PaymentAppResult result, out RecurringPaymentResult recurring )
        {
            Cart cart = StoreContext.ShoppingCart;
            ProcessPaymentService service = ProcessPaymentService.CreateNew( new HttpService(), cart );
            // The amount comes from the same order calculation that PlaceOrder uses, so the charge
            // matches the order total.
            decimal amount = new OrderCreateService( cart, StoreContext.CheckoutDetails, StoreContext.Culture, StoreContext.Currency, "", "127.0.0.1" )
                .GetOrderAmount( _customer ).Total;
            // Returns false on a decline. recurring carries the profile ID for each recurring cart
            // item.
            return service.ProcessPayPalProUSPayment( amount, StoreContext.Currency, StoreContext.Culture, StoreContext.CheckoutDetails,
                cart, _customer, StorefrontUrl, "127.0.0.1", out result, out recurring );
        }

        private Order PlaceOrder( RecurringPaymentResult recurring )
        {
            OrderCreateService service = new OrderCreateService( StoreContext.ShoppingCart, StoreContext.CheckoutDetails,
                StoreContext.Culture, StoreContext.Currency, "", "127.0.0.1", recurring );
            return service.PlaceOrder( service.GetOrderAmount( _customer ), _customer, new StoreRetriever(), StoreContext.Culture );
        }

        /// <summary>
        /// What the checkout page does with a gateway's answer: a paid order is marked paid and its
        /// gateway's log kept; a failed one keeps the error for the shopper and stays unpaid.
        /// </summary>
        private static PaymentLog RecordPayment( Order order, bool paid, string error, string gateway, string log )
        {
            // A failed payment stores its message for the shopper and returns PaymentLog.Null; no
            // log row is written.
            if ( !paid )
            {
                PaymentErrors.Instance.AddErrorMessage( error );
                new OrderNotifyService( order.OrderID ).ProcessPaymentFailed();
                return PaymentLog.Null;
            }
            new OrderNotifyService( order.OrderID ).ProcessPaymentComplete();
            PaymentLog paymentLog = new PaymentLog();
            paymentLog.OrderID = order.OrderID;
            paymentLog.PaymentGateway = gateway;
            paymentLog.PaymentType = "Charge";
            paymentLog.PaymentResponse = log;
            return DataAccessContext.PaymentLogRepository.Save( paymentLog );
        }

        [Fact]
        public void CardPaymentGoesThroughThePaymentApplicationWhichDeclinesUntilItApproves()
        {
            AddToCart( "Pen", 12, 1 );
            CheckoutDetails checkout = Checkout( "PayPal Pro" );
            // The PA-DSS mode, which would make the option's own provider, needs a Deluxe licence:
            // the licence refuses, so the option makes its integrated provider.
            Storefront.SetConfigs( "TorvalioPayPADSSMode", "True" );
            // With the licence refused, the option makes OnWebsitePaymentMethod.
            Assert.IsType<OnWebsitePaymentMethod>( DataAccessContext.PaymentOptionRepository.GetOne( Storefront.Culture, "PayPal Pro" ).CreatePaymentMethod() );
            Assert.Equal( "PayPal Pro", checkout.PaymentMethod.Name );
            // The cart has no recurring product, so the plain payment service is made.
            Assert.IsNotType<ProcessRecurringPaymentService>( ProcessPaymentService.CreateNew( new HttpService(), StoreContext.ShoppingCart ) );
            PaymentAppResult result;
            RecurringPaymentResult recurring;

            Assert.False( PayByCard( out result, out recurring ) );
            Assert.Equal( PaymentAppResult.PaymentStatus.Fail, result.Status );
            Assert.Equal( "The card was declined.", result.ErrorMessage );
            XmlDocument request = new XmlDocument();
            // Single: the declined attempt sent exactly one request.
            request.LoadXml( _paymentApp.Requests.Single() );
            // The amount is sent with four decimals: 12 becomes "12.0000".
            Assert.Equal( new[] { "PayPal Pro", "card-4111", "12.0000", "USD", StorefrontUrl + "Gateway/PayPalNotification.aspx" },
                new[] { "PaymentName", "Token", "Amount", "CurrencyCode", "NotifyUrl" }.Select( n => request.GetElementsByTagName( n )[ 0 ].InnerText.Trim() ) );
            // The credentials travel as Name/Value pairs under Authentication. InnerText undoes
            // XML escaping, so the password reads back as set.
            Assert.Equal( "PayPalAPIUserName=shop-api PayPalAPIPassword=s&cret< PayPalAPISignature=signature", String.Join( " ",
                request.SelectNodes( "//Authentication/Item" ).Cast<XmlNode>().Select( i => i[ "Name" ].InnerText + "=" + i[ "Value" ].InnerText ) ) );

            PaymentApp.Approves = true;
            Assert.True( PayByCard( out result, out recurring ) );
            Order order = PlaceOrder( recurring );
            // When paid, the error text is not used.
            PaymentLog log = RecordPayment( order, true, result.ErrorMessage, checkout.PaymentMethod.Name, result.PaymentLog );

            Assert.True( DataAccessContext.OrderRepository.GetOne( order.OrderID ).PaymentComplete );
            Assert.Equal( result.PaymentLog, DataAccessContext.PaymentLogRepository.GetOne( log.PaymentLogID ).PaymentResponse );
        }

        [Fact]
        public void RecurringCardPaymentChargesEachPlanFirstAndDropsTheRegularItemsTheApplicationRefuses()
        {
            Product plan = AddPlanToCart();
            AddToCart( "Sample", 0, 1 );
            Checkout( "PayPal Pro" );
            // A plan in the cart selects the recurring service.
            Assert.IsType<ProcessRecurringPaymentService>( ProcessPaymentService.CreateNew( new HttpService(), StoreContext.ShoppingCart ) );
            PaymentAppResult result;
            RecurringPaymentResult recurring;

            // The plan is charged first; its refusal stops the checkout before anything else.
            Assert.False( PayByCard( out result, out recurring ) );
            Assert.Equal( new[] { "Fail", "The card was declined." }, new[] { result.Status.ToString(), result.ErrorMessage } );
            // Only the plan's request was sent; the sample was never charged.
            Assert.Contains( "<RecurringRegularTotal>10", _paymentApp.Requests.Single() );
            // A refused plan leaves the cart as it was.
            Assert.Equal( 2, StoreContext.ShoppingCart.CartItems.Count );

            // Approved, the plan keeps its charge; the free sample's charge is refused, so it leaves the cart.
            PaymentApp.Approves = true;
            // The call returns false because of the sample, even though the plan was approved.
            Assert.False( PayByCard( out result, out recurring ) );
            // The sample's price is 0, and a zero amount is refused.
            Assert.Equal( "Failed : <br/>Regular Product : The amount must be positive.", PaymentErrors.Instance.GetErrorMessage );
            ICartItem planItem = StoreContext.ShoppingCart.CartItems.Single();
            Assert.Equal( plan.ProductID, planItem.ProductID );
            // The plan's profile ID is kept against its cart item.
            string referenceID = recurring.GetRecurringIDByCartItemID( planItem.CartItemID );
            Assert.NotEmpty( referenceID );

            Order order = PlaceOrder( recurring );
            RecurringProfile profile = DataAccessContext.RecurringProfileRepository.GetOne(
                DataAccessContext.OrderRepository.GetOne( order.OrderID ).OrderItems.Single().RecurringID );
            // The profile keeps the gateway's reference and starts as New.
            Assert.Equal( new[] { referenceID, "New" }, new[] { profile.ReferenceID, profile.RecurringStatus } );
            Assert.Equal( 10m, profile.RegularPrice );
        }

        [Fact]
        public void RecurringProfileIsVerifiedByItsIpnAndEachLaterPaymentBecomesAPaidChildOrder()
        {
            AddPlanToCart();
            Checkout( "PayPal Pro" );
            PaymentApp.Approves = true;
            PaymentAppResult result;
            RecurringPaymentResult recurring;
            Assert.True( PayByCard( out result, out recurring ) );
            string referenceID = recurring.GetRecurringIDByCartItemID( StoreContext.ShoppingCart.CartItems[ 0 ].CartItemID );
            // PayPal's notice of the new profile can come before the order is placed.
            PayPalIpn ipn = new PayPalIpn();
            ipn.ReferenceID = referenceID;
            ipn.IpnResponse = "txn_type=recurring_payment_profile_created&recurring_payment_id=" + referenceID;
            // The notice is stored before the order exists.
            ipn = DataAccessContext.PayPalIpnRepository.Save( ipn );

            // Placing the order finds the stored notice by reference ID. It marks the profile
            // CreateVerified and the notice as used, and logs the notice text.
            Order order = PlaceOrder( recurring );

            OrderItem item = DataAccessContext.OrderRepository.GetOne( order.OrderID ).OrderItems[ 0 ];
            Assert.Equal( "CreateVerified", DataAccessContext.RecurringProfileRepository.GetOne( item.RecurringID ).RecurringStatus );
            Assert.True( DataAccessContext.PayPalIpnRepository.GetOne( ipn.PayPalIpnID ).IsRecurringProfileCreated );
            // The latest log row for the order is the one written for the notice.
            string logID = DataAccess.ExecuteScalar( "SELECT MAX( PaymentLogID ) FROM PaymentLog WHERE OrderID = @OrderID;",
                DataAccess.CreateParameterString( order.OrderID ) );
            PaymentLog log = DataAccessContext.PaymentLogRepository.GetOne( logID );
            Assert.Equal( new[] { "PayPal Pro", "PayPalRecurringCreate", ipn.IpnResponse }, new[] { log.PaymentGateway, log.PaymentType, log.PaymentResponse } );

            int sequence;
            // The first payment is the order's own; each later one is a child order.
            Assert.Equal( order.OrderID, PayPalProUSPaymentMethod.CreateChildOrderByPayPalRefenceID(
                referenceID, 10, "Active", "Completed", "R-1", "Regular", DateTime.Now, out sequence ) );
            string childID = PayPalProUSPaymentMethod.CreateChildOrderByPayPalRefenceID(
                referenceID, 10, "Active", "Completed", "R-2", "Regular", DateTime.Now, out sequence );
            Order child = DataAccessContext.OrderRepository.GetOne( childID );
            // The second payment is sequence 2; the first is the order itself.
            Assert.Equal( 2, sequence );
            Assert.Equal( new[] { order.OrderID, "Completed" }, new[] { child.ParentID, child.GatewayPaymentStatus } );
            Assert.True( child.PaymentComplete );
            Assert.Equal( 10m, child.Total );
            // An unknown reference gives "0", and no order is made.
            Assert.Equal( "0", PayPalProUSPaymentMethod.CreateChildOrderByPayPalRefenceID(
                "I-unknown", 10, "Active", "Completed", "R-3", "Regular", DateTime.Now, out sequence ) );
        }

        [Fact]
        public void ManagingARecurringProfileIsRefusedUntilPayPalApprovesAndThenTheCancelNoticeIsMailed()
        {
            // A catcher for this test only, closed by the using block.
            MailCatcher mail = new MailCatcher();
            Storefront.SetConfigs( "SmtpPort", mail.Port.ToString() );
            Product pen = AddToCart( "Pen", 5, 1 );
            Order order = Storefront.CheckOut( _customer, _shipping, "PayPal Pro" );
            // This template is read from ContentTemplates under the site root.
            string folder = HttpContext.Current.Server.MapPath( "~/ContentTemplates/" );
            Directory.CreateDirectory( folder );
            File.WriteAllText( Path.Combine( folder, "RecurringCanceledConfirmation.txt" ), "Order [OrderID] of [ProductName] is canceled." );
            string error;

            using ( mail )
            {
                // With no approving buyer set, the request is refused and the gateway's error is
                // formatted as HTML.
                Assert.False( PayPalProUSPaymentMethod.ManageRecurring( "I-1", _customer.Email, _customer.UserName, order.OrderID,
                    PayPalProUSPaymentMethod.RecurringStatus.Cancel, "shop@example.com", "moving", out error ) );
                Assert.Equal( "<b>ErrorCode</b><br /> 10417<br /><b>Description</b><br />Transaction cannot complete. - " +
                    "The buyer did not approve the payment.", error );

                // Setting an approving buyer makes the same call succeed.
                NVPCallerServices.ApprovingBuyer = new NVPCodec();
                Assert.True( PayPalProUSPaymentMethod.ManageRecurring( "I-1", _customer.Email, _customer.UserName, order.OrderID,
                    PayPalProUSPaymentMethod.RecurringStatus.Cancel, "shop@example.com", "moving", out error ) );
                // The cancel notice goes to the customer, then to the shop address passed in.
                Assert.Equal( new[] { _customer.Email, "shop@example.com" }, mail.Messages.Select( m => m.To ) );
                Assert.Contains( "Order " + order.OrderID + " of " + pen.Name + " is canceled.", mail.Messages[ 0 ].Body );
            }
        }

        [Fact]
        public void ExpressCheckoutTakesTheBuyerFromPayPalAndIsPaidOnlyWhenPayPalApproves()
        {
            Storefront.SetConfigs( "PayPalProExpressEnvironment", "sandbox", "PayPalProExpressUser", "shop-api",
                "PayPalProExpressPassword", "secret", "PayPalProExpressSignature", "signature" );
            // Passing true gives the mobile express checkout URL on the sandbox.
            Assert.Equal( "https://www.sandbox.paypal.com/webscr?cmd=_express-checkout-mobile", PayPalProExpressUtilities.Instance.UrlSetExpressCheckout( true ) );
            AddToCart( "Pen", 10, 2 );
            CheckoutDetails checkout = Checkout( "PayPal Pro Express" );
            PayPalProExpressPaymentMethod express = (PayPalProExpressPaymentMethod)checkout.PaymentMethod;

            // Refused, but the token is still kept on the checkout (next assert).
            Assert.False( express.ProcessPostLoginDetails( "EC-1", checkout ) );
            Assert.Equal( "ErrorCode=10417&Desc=Transaction cannot complete.&Desc2=The buyer did not approve the payment.", express.GetErrorMessage() );
            Assert.Equal( "EC-1", checkout.CustomParameters[ CheckoutDetails.PayPalProExpress_TokenID ] );

            NVPCodec buyer = new NVPCodec();
            // The values are URL-encoded: "%40" reads as "@" and "+" as a space.
            buyer.Decode( "PAYERID=P-7&EMAIL=bo%40example.com&FIRSTNAME=Bo&LASTNAME=Tan&SHIPTOSTREET=2+Elm+St" +
                "&SHIPTOCITY=Reno&SHIPTOSTATE=NV&SHIPTOZIP=89501&SHIPTOCOUNTRYCODE=US" );
            NVPCallerServices.ApprovingBuyer = buyer;
            Assert.True( express.ProcessPostLoginDetails( "EC-1", checkout ) );
            Assert.Equal( new[] { "P-7", "bo@example.com", "Bo Tan", "2 Elm St, Reno NV 89501 US" }, new[] {
                (string)checkout.CustomParameters[ CheckoutDetails.PayPalProExpress_PayerID ], checkout.Email,
                checkout.BillingAddress.FirstName + " " + checkout.BillingAddress.LastName,
                checkout.ShippingAddress.Address1 + ", " + checkout.ShippingAddress.City + " " + checkout.ShippingAddress.State + " " +
                checkout.ShippingAddress.Zip + " " + checkout.ShippingAddress.Country } );
            // null: the cart has no plan.
            Order order = PlaceOrder( null );
            ProcessPaymentResult result;

            // Cleared, so the payment is refused.
            NVPCallerServices.ApprovingBuyer = null;
            bool paid = express.ProcessPayment( order.Total, "USD", checkout, out result );
            RecordPayment( order, paid, result.ErrorMessage, express.Name, result.PaymentLog );
            Assert.False( DataAccessContext.OrderRepository.GetOne( order.OrderID ).PaymentComplete );
            // A refusal stores the gateway error with the "Failed : " prefix, and the order stays
            // unpaid.
            Assert.Equal( "Failed : ErrorCode=10417&Desc=Transaction cannot complete.&Desc2=The buyer did not approve the payment.",
                PaymentErrors.Instance.GetErrorMessage );

            NVPCallerServices.ApprovingBuyer = buyer;
            paid = express.ProcessPayment( order.Total, "USD", checkout, out result );
            PaymentLog log = RecordPayment( order, paid, result.ErrorMessage, express.Name, result.PaymentLog );
            Assert.True( DataAccessContext.OrderRepository.GetOne( order.OrderID ).PaymentComplete );
            NVPCodec response = new NVPCodec();
            response.Decode( DataAccessContext.PaymentLogRepository.GetOne( log.PaymentLogID ).PaymentResponse );
            // AMT is 2 × 10 = 20.00. The transaction ID is also returned as GatewayOrderID.
            Assert.Equal( new[] { "Success", result.GatewayOrderID, "20.00", "Completed" },
                new[] { response[ "ACK" ], response[ "TRANSACTIONID" ], response[ "AMT" ], response[ "PAYMENTSTATUS" ] } );
        }

        [Fact]
        public void GoogleCheckoutCartCarriesTheShopsRulesAndItsCallbacksAnswerCodesShippingAndTax()
        {
            // The 7.5% default rate goes into the cart's default tax rule. The product's 10% class
            // is used for the tax callback.
            Storefront.SetConfigs( "TaxPercentage", "7.5", "TaxRule", "3", "TaxLocation", Storefront.StateTaxed, "ShippingMerchantCountry", "US" );
            TaxClass taxClass = Storefront.SaveTaxClass( 10 );
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 10, 0, taxClass.TaxClassID );
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( pen ), 2 );
            ShippingOption courier = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 4, 0, 0 );
            CheckoutDetails checkout = Checkout( PaymentOption.GoogleCheckout );
            checkout.SetShipping( ShippingFactory.CreateShipping( courier.ShippingID ) );
            Coupon coupon = new Coupon();
            coupon.CouponID = Storefront.Unique( "C" );
            coupon.DiscountType = Coupon.DiscountTypeEnum.Price;
            coupon.DiscountAmount = 3;
            coupon.ExpirationType = Coupon.ExpirationTypeEnum.Quantity;
            coupon.ExpirationQuantity = 10;
            DataAccessContext.CouponRepository.Create( coupon );
            CheckoutShoppingCartRequest request = new CheckoutShoppingCartRequest();

            new GoogleCheckoutRequestHelper().PopulateRequest( StorefrontUrl, request, StoreContext.ShoppingCart,
                StoreContext.Culture, StoreContext.Currency, Customer.Null.GetWholesaleStatus(), checkout );

            XElement cart = XElement.Parse( request.GetXml() );
            Assert.Equal( StorefrontUrl + "Gateway/GoogleCallback.aspx", cart.Descendants( "merchant-calculations-url" ).Single().Value );
            XElement item = cart.Descendants( "item" ).Single();
            Assert.Equal( new[] { pen.Name, "10.00", "2" }, new[] { "item-name", "unit-price", "quantity" }.Select( n => item.Element( n ).Value ) );
            XElement taxRule = cart.Descendants( "default-tax-rule" ).Single();
            Assert.Equal( new[] { Storefront.StateTaxed, "0.075" }, new[] { taxRule.Descendants( "state" ).Single().Value, taxRule.Element( "rate" ).Value } );
            // The courier's fixed charge of 4 is sent as the price of its calculated shipping.
            Assert.Equal( "4.00", cart.Descendants( "merchant-calculated-shipping" )
                .Single( m => m.Attribute( "name" ).Value == courier.ShippingName ).Element( "price" ).Value );
            XElement privateData = cart.Descendants( "merchant-private-data" ).Single();
            // Without a multistore licence the checkout is the regular store's.
            Assert.Equal( new[] { "20.00", Store.RegularStoreID }, new[] { privateData.Element( "subtotal" ).Value, privateData.Element( "StoreID" ).Value } );

            XmlDocument callback = new XmlDocument();
            // The private data is fed back as a callback would return it, so the rules read the
            // same subtotal and store.
            callback.LoadXml( privateData.ToString() );
            GCheckout.MerchantCalculation.Order googleOrder = new GCheckout.MerchantCalculation.Order();
            googleOrder.MerchantPrivateDataNodes = callback.DocumentElement.ChildNodes.Cast<XmlNode>().ToArray();
            AnonymousAddress buyer = new AnonymousAddress { City = "Fresno", Region = Storefront.StateTaxed, PostalCode = "93650", CountryCode = "US" };
            TorvalioCallBackRules rules = new TorvalioCallBackRules();

            // An unknown code is answered invalid rather than throwing.
            MerchantCodeResult unknown = rules.GetMerchantCodeResult( googleOrder, buyer, "NO-SUCH-CODE" );
            Assert.Equal( new object[] { MerchantCodeType.Undefined, false, "This code is not a valid coupon or gift certificate code" },
                new object[] { unknown.Type, unknown.Valid, unknown.Message } );
            MerchantCodeResult couponResult = rules.GetMerchantCodeResult( googleOrder, buyer, coupon.CouponID );
            Assert.Equal( new object[] { MerchantCodeType.Coupon, true, 3m }, new object[] { couponResult.Type, couponResult.Valid, couponResult.Amount } );
            Assert.Equal( 4m, rules.GetShippingResult( courier.ShippingName, googleOrder, buyer ).ShippingRate );
            // 10% of the pens after the coupon: ( 20 - 3 ) x 10% = 1.70.
            Assert.Equal( 1.7m, rules.GetTaxResult( googleOrder, buyer, 4 ) );

            // The money is taken on the checkout service's side, which the stand-in never reaches:
            // the order is placed and stays unpaid.
            ProcessPaymentResult result;
            Assert.True( ( (GoogleCheckoutPaymentMethod)checkout.PaymentMethod ).ProcessPayment( 21.7m, "USD", checkout, out result ) );
            Assert.False( DataAccessContext.OrderRepository.GetOne( PlaceOrder( null ).OrderID ).PaymentComplete );
        }

        [Fact]
        public void RedirectMethodsBuildThePostToTheirGatewayAndLeaveTheOrderUnpaid()
        {
            // "True" for the environment selects the sandbox URL asserted below.
            Storefront.SetConfigs( "PaymentByPayPalEmail", "pay@example.com", "PaymentByPayPalEnvironment", "True",
                "2COMerchantAccount", "1303908", "2COTestMode", "True" );
            Product pen = AddToCart( "Pen", 10, 2 );
            Order order = Storefront.CheckOut( _customer, _shipping, "PayPal" );
            RedirectPaymentMethod payPal = (RedirectPaymentMethod)StoreContext.CheckoutDetails.PaymentMethod;
            RedirectPaymentMethod twoCheckout = (RedirectPaymentMethod)DataAccessContext.PaymentOptionRepository
                .GetOne( Storefront.Culture, "2Checkout" ).CreatePaymentMethod();

            // Both posts are built for the same order and total.
            NameValueCollection payPalPost = payPal.CreatePostParameters( StoreContext.CheckoutDetails, StoreContext.Culture, StoreContext.Currency,
                StoreContext.ShoppingCart, StorefrontUrl, order.OrderID, order.Total, Customer.Null.GetWholesaleStatus(), "127.0.0.1" );
            NameValueCollection twoCheckoutPost = twoCheckout.CreatePostParameters( StoreContext.CheckoutDetails, StoreContext.Culture, StoreContext.Currency,
                StoreContext.ShoppingCart, StorefrontUrl, order.OrderID, order.Total, Customer.Null.GetWholesaleStatus(), "127.0.0.1" );

            Assert.Equal( new[] { "PayPal", "https://www.sandbox.paypal.com/cgi-bin/webscr" }, new[] { payPal.Name, payPal.GetPostedUrl() } );
            // amount 2 × 10 = 20.00. invoice and the return URL both carry the order ID.
            Assert.Equal( new[] { "_xclick", "pay@example.com", "Payment for TorvalioCart", "20.00", "USD", order.OrderID,
                StorefrontUrl + "Gateway/PayPalReturn.aspx?OrderID=" + order.OrderID },
                new[] { "cmd", "business", "item_name", "amount", "currency_code", "invoice", "return" }.Select( n => payPalPost[ n ] ) );
            Assert.Equal( new[] { "2Checkout", "https://www.2checkout.com/2co/buyer/purchase" }, new[] { twoCheckout.Name, twoCheckout.GetPostedUrl() } );
            // c_prod_1 is "productID,quantity". Test mode sends demo "Y".
            Assert.Equal( new[] { "1303908", "20.00", order.OrderID, pen.ProductID + ",2", "10.00", "Y", "Y" },
                new[] { "sid", "total", "cart_order_id", "c_prod_1", "c_price_1", "c_tangible_1", "demo" }.Select( n => twoCheckoutPost[ n ] ) );
            // Building the posts does not pay the order; payment comes later from the gateway.
            Assert.False( DataAccessContext.OrderRepository.GetOne( order.OrderID ).PaymentComplete );
        }

        [Fact]
        public void SessionPoolKeepsEachSessionByItsTicketUntilItIdlesOut()
        {
            string ticket = SessionPool.CreateSession();
            // The ticket lookup ignores case: the upper-case ticket finds the same session.
            Session session = SessionPool.GetSession( ticket.ToUpper() );
            session[ "Cart" ] = "cart";

            Assert.Same( session, SessionPool.GetSession( ticket ) );
            Assert.Equal( "cart", SessionPool.GetSession( ticket )[ "Cart" ] );
            // An unknown ticket gives null rather than throwing.
            Assert.Null( SessionPool.GetSession( Guid.NewGuid().ToString() ) );
            // Only string keys are accepted; any other key throws ArgumentException.
            Assert.Throws<ArgumentException>( () => ( (IDictionary)session ).Add( 1, "one" ) );
            // With a timeout of 0, an existing session expires on its next lookup.
            SessionPool.IdleTimeoutSeconds = 0;
            try
            {
                Assert.Null( SessionPool.GetSession( ticket ) );
            }
            finally
            {
                // The timeout is static, so it is restored in finally; otherwise other tests would
                // see sessions expire.
                SessionPool.IdleTimeoutSeconds = SessionPool.DefaultIdleTimeoutSeconds;
            }
        }
    }
}
