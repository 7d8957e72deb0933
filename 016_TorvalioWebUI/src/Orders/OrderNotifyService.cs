/*
 * Service bound to one order ID that sends the emails and records the bookkeeping that follow an
 * order. SendOrderEmail mails the confirmation to the customer and to the store, then handles the
 * gift-registry owner. ProcessPaymentComplete covers gift certificate codes, reward points,
 * subscriptions, download links and subscription content. Each method reloads the order from the
 * repository by the stored ID, so it sees whatever was last saved. For gift-registry orders,
 * subscriptions and their download and content mails go to the registry owner instead of the
 * buyer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.SystemServices;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.WebUI;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Stores;
using Torvalio.Base.Domain;
using Torvalio.Domain.Products;
using Torvalio.Deluxe.Domain.GiftRegistry;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Deluxe.Domain.Products;
using Torvalio.Deluxe.Domain.CustomerReward;

namespace Torvalio.WebUI.Orders
{
    public class OrderNotifyService
    {
        /// <summary>
        /// Set once by the constructor; the repository lookups here key on it.
        /// </summary>
        private string _orderID;

        /// <summary>
        /// The sender is the CompanyEmail configured for the order's own store, found by loading
        /// the order by orderID.
        /// </summary>
        private void SendEmailToCustomer( string customerEmail, string orderID, string subject, string body )
        {
            IMailSendService mailSender = new StoreMailSendService();
            OrderRepository orderAccess = new OrderRepository();
            Order orderInfo = orderAccess.GetOne( orderID );
            Store store = DataAccessContext.StoreRepository.GetOne( orderInfo.StoreID );
            string from = DataAccessContext.Configurations.GetValue( "CompanyEmail", store );

            WebUtilities.SendHtmlMail( from, customerEmail, subject, body, store );
        }


        /// <summary>
        /// Goes to the store's CompanyEmail as both sender and recipient. A header with the
        /// customer's user name and email sits above the customer's body.
        /// </summary>
        private void SendEmailToMerchant( string customerUserName, string customerEmail, string orderID, string subject, string body )
        {
            StringBuilder merchantEmailBody = new StringBuilder();
            merchantEmailBody.Append( "Merchant Order Confirmation" );
            merchantEmailBody.Append( "<br/><br/>" );
            merchantEmailBody.Append( "Customer User Name: " );
            merchantEmailBody.Append( customerUserName );
            merchantEmailBody.Append( "<br/>" );
            merchantEmailBody.Append( "Customer Email Address: " );
            merchantEmailBody.Append( customerEmail );
            merchantEmailBody.Append( "<br/>" );
            merchantEmailBody.Append( "******************************************" );
            merchantEmailBody.Append( "<br/><br/><br/>" );
            merchantEmailBody.Append( body );

            IMailSendService mailSender = new StoreMailSendService();
            OrderRepository orderAccess = new OrderRepository();
            Order orderInfo = orderAccess.GetOne( orderID );
            Store store = DataAccessContext.StoreRepository.GetOne( orderInfo.StoreID );
            string from = DataAccessContext.Configurations.GetValue( "CompanyEmail", store );

            WebUtilities.SendHtmlMail( from, from, subject, merchantEmailBody.ToString(), store );
        }

        /// <summary>
        /// Does nothing unless the registry owner asked to hear of new orders. Unlike the other
        /// mails, the sender is the CompanyEmail read without a store.
        /// </summary>
        private void SendMailToGiftRegistryOwner( string giftRegistryID )
        {
            GiftRegistry giftRegistry = DataAccessContextDeluxe.GiftRegistryRepository.GetOne( giftRegistryID );
            Order order = DataAccessContext.OrderRepository.GetOne( _orderID );

            if ( !giftRegistry.NotifyNewOrder )
                return;

            string subject;
            string body;
            EmailTemplateTextVariable.ReplaceGiftRegistryNewOrderText( order, out subject, out body );
            string email = DataAccessContext.CustomerRepository.GetOne( giftRegistry.CustomerID ).Email;
            IMailSendService mailSender = new StoreMailSendService();
            mailSender.SendHtmlMail( DataAccessContext.Configurations.GetValue( "CompanyEmail" ),
                    email, subject, body );
        }

        /// <summary>
        /// For product 12 and item 40 the query reads ProductID=12&amp;OrderItemID=40&amp;Key=
        /// followed by the DownloadKey value, each part URL-encoded.
        /// </summary>
        private string GetLinkProductDownload( string productID, string userName, string orderItemID )
        {
            DownloadKey downloadKey = new DownloadKey( productID, userName, orderItemID );
            OrderItem orderItem = DataAccessContext.OrderItemRepository.GetOne( orderItemID );
            string approvedKey = downloadKey.GetProductDownloadKey();
            string urlPath = new StoreRetriever().GetStorefrontUrlByOrderID( orderItem.OrderID ) + "/";

            // Without a multistore license, the single storefront URL replaces the order's store
            // URL, and no slash is added to it.
            if ( !KeyUtilities.IsMultistoreLicense() )
                urlPath = UrlPath.StorefrontUrl;

            string url = String.Format( "{0}FileDownloadManager.aspx?", urlPath ) +
                "ProductID=" + HttpContext.Current.Server.UrlEncode( productID ) +
                "&OrderItemID=" + HttpContext.Current.Server.UrlEncode( orderItemID ) +
                "&Key=" + HttpContext.Current.Server.UrlEncode( approvedKey );

            return url;
        }

        #region Public

        public OrderNotifyService( string orderID )
        {
            _orderID = orderID;
        }

        public string OrderID
        {
            get
            {
                return _orderID;
            }
        }

        /// <summary>
        /// Reloads the order on every read.
        /// </summary>
        public string PaymentMethod
        {
            get
            {
                Order orderInfo = DataAccessContext.OrderRepository.GetOne( _orderID );
                return orderInfo.PaymentMethod;
            }
        }

        /// <summary>
        /// Customer and merchant get the same subject and body from the confirmation template; the
        /// merchant copy only gains the header.
        /// </summary>
        public void SendOrderEmail()
        {
            Order order = DataAccessContext.OrderRepository.GetOne( _orderID );
            string subject;
            string body;

            EmailTemplateTextVariable.ReplaceOrderConfirmationText( order, out subject, out body );
            SendEmailToCustomer( order.Email, _orderID, subject, body );
            SendEmailToMerchant( order.UserName, order.Email, _orderID, subject, body );

            SendMailToGiftRegistryOwner( order.GiftRegistryID );
        }

        /// <summary>
        /// Returns the exception instead of throwing, or null on success; mails sent before the
        /// failure stay sent.
        /// </summary>
        public Exception SendOrderEmailNoThrow()
        {
            try
            {
                SendOrderEmail();
            }
            catch ( Exception ex )
            {
                return ex;
            }
            return null;
        }

        /// <summary>
        /// Certificates are looked up by this service's order ID, while the store and recipient
        /// come from the order passed in, so callers pass the same order. Nothing is sent when the
        /// order has no certificates.
        /// </summary>
        public void SendGiftCodeMail( Order order )
        {

            string customerEmail = order.Email;

            IList<GiftCertificate> giftCertificateList = DataAccessContext.GiftCertificateRepository.GetAllByOrderID( OrderID );

            if ( giftCertificateList.Count > 0 )
            {
                Store store = DataAccessContext.StoreRepository.GetOne( order.StoreID );
                string storeName = DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "SiteName", store );
                string url = new StoreRetriever().GetStorefrontUrlByOrderID( OrderID ) + "/GiftCertificate.aspx?Code=";
                if ( !KeyUtilities.IsMultistoreLicense() )
                    url = UrlPath.StorefrontUrl + "GiftCertificate.aspx?Code=";
                StringBuilder listGiftCodes = new StringBuilder();

                // Each certificate adds its remaining value, formatted in the current currency,
                // and a GiftCertificate.aspx?Code= link ending in its URL parameter.
                for ( int i = 0; i < giftCertificateList.Count; i++ )
                {
                    listGiftCodes.Append( "<br/>" );
                    listGiftCodes.Append( "Gift Certitficate value : " + StoreContext.Currency.FormatPrice( giftCertificateList[i].RemainValue ) );
                    listGiftCodes.Append( "<br/>" );
                    listGiftCodes.Append( url + giftCertificateList[i].UrlParameter );
                    listGiftCodes.Append( "<br/><br/>" );
                }

                string subject;
                string body;
                EmailTemplateTextVariable.ReplaceGiftCertificateCodeText( storeName, order, listGiftCodes, out subject, out body );
                SendEmailToCustomer( customerEmail, _orderID, subject, body );
            }
        }

        /// <summary>
        /// The whole method is skipped when the current session's cart holds a recurring product,
        /// so it depends on the request's cart and not only on the order. Flags are set after each
        /// update, and the order is saved once. The save comes before the download and
        /// subscription-content mails, which reload the order themselves.
        /// </summary>
        public void ProcessPaymentComplete()
        {
            if ( !StoreContext.ShoppingCart.ContainsRecurringProduct() )
            {

                Order orderInfo = DataAccessContext.OrderRepository.GetOne( _orderID );
                SendGiftCodeMail( orderInfo );
                orderInfo.PaymentComplete = true;

                CustomerRewardPoint.UpdateRewardPoint( orderInfo );
                orderInfo.IsPointApplied = true;

                UpdateCustomerSubscription( orderInfo );
                orderInfo.IsSubscriptionApplied = true;

                DataAccessContext.OrderRepository.Save( orderInfo );

                SendDownloadEmailByOrderID();

                SendSubscriptionContentEmailByOrderID();
            }

        }

        /// <summary>
        /// The recipient is the registry owner when the order has a gift registry, else the
        /// ordering customer; with no such customer nothing changes. Only the first subscription
        /// entry of each subscription product is used.
        /// </summary>
        public void UpdateCustomerSubscription( Order order )
        {
            Customer customerInfo;

            GiftRegistry giftRegistry = DataAccessContextDeluxe.GiftRegistryRepository.GetOne( order.GiftRegistryID );
            if ( giftRegistry.IsNull )
                customerInfo = DataAccessContext.CustomerRepository.GetOne( order.CustomerID );
            else
                customerInfo = DataAccessContext.CustomerRepository.GetOne( giftRegistry.CustomerID );

            if ( customerInfo.IsNull )
                return;

            for ( int i = 0; i < order.OrderItems.Count; i++ )
            {
                OrderItem item = order.OrderItems[i];
                Product productInfo = ( Product )DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, item.ProductID, order.StoreID );
                ProductSubscription productSub = new ProductSubscription( productInfo.ProductID );

                if ( productSub.IsSubscriptionProduct() )
                {
                    CustomerSubscription customerSub;

                    customerSub = new CustomerSubscription();
                    // The existing-record lookup uses the customer who receives the
                    // subscription, which is the gift-list owner for gift-list orders.
                    customerSub = customerSub.GetCustomerSubscriptionByLevelID( productSub.ProductSubscriptions[0].SubscriptionLevelID, customerInfo.CustomerID );

                    bool isNewRecord = false;

                    // When no record exists for this customer and level, the save is made as a new
                    // record rather than an update.
                    if ( customerSub == null )
                        isNewRecord = true;
                    else
                        isNewRecord = false;

                    CustomerSubscription newCustomerSub = new CustomerSubscription();

                    newCustomerSub.CustomerID = customerInfo.CustomerID;
                    newCustomerSub.SubscriptionLevelID = productSub.ProductSubscriptions[0].SubscriptionLevelID;
                    newCustomerSub.StartDate = DateTime.Today;
                    // The period runs Range days from today: with Range 30, a subscription started
                    // today ends 30 days later.
                    newCustomerSub.EndDate = DateTime.Today.AddDays( productSub.ProductSubscriptions[0].Range );

                    newCustomerSub.IsActive = true;

                    newCustomerSub.SetCustomerSubscription( newCustomerSub, isNewRecord );

                    DataAccessContextDeluxe.CustomerSubscriptionRepository.Save(
                        customerInfo.CustomerID,
                        newCustomerSub.CustomerSubscriptions );
                }
            }
        }

        /// <summary>
        /// Only clears PaymentComplete and saves; no mail is sent.
        /// </summary>
        public void ProcessPaymentFailed()
        {
            Order orderInfo = DataAccessContext.OrderRepository.GetOne( _orderID );
            orderInfo.PaymentComplete = false;

            DataAccessContext.OrderRepository.Save( orderInfo );
        }

        /// <summary>
        /// Mails one content link for the highest subscription level among the order's items.
        /// </summary>
        public void SendSubscriptionContentEmailByOrderID()
        {
            Order order = DataAccessContext.OrderRepository.GetOne( _orderID );
            string userName = order.UserName;
            IList<OrderItem> listProduct =
                DataAccessContext.OrderItemRepository.GetByOrderID( _orderID );

            string files = string.Empty;
            Store store = DataAccessContext.StoreRepository.GetOne( order.StoreID );
            string from = DataAccessContext.Configurations.GetValue( "CompanyEmail", store );
            int levelNumber = 0;

            for ( int i = 0; i < listProduct.Count; i++ )
            {
                OrderItem item = listProduct[i];
                Product productInfo = ( Product )DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, item.ProductID, order.StoreID );
                ProductSubscription productSub = new ProductSubscription( productInfo.ProductID );

                if ( productSub.IsSubscriptionProduct() )
                {
                    int newLevelNumber = DataAccessContextDeluxe.SubscriptionLevelRepository.GetOne( productSub.ProductSubscriptions[0].SubscriptionLevelID ).Level;
                    // Keeps the highest level, so items at levels 2 and 5 give 5. The level stays
                    // 0 when no item is a subscription, and then no mail goes out.
                    if ( newLevelNumber > levelNumber )
                        levelNumber = newLevelNumber;
                }
            }

            if ( levelNumber != 0 )
            {
                bool success = false;

                GiftRegistry gift = DataAccessContextDeluxe.GiftRegistryRepository.GetOne( order.GiftRegistryID );
                string email;

                if ( gift.IsNull )
                    email = order.Email;
                else
                {
                    Customer customer = DataAccessContext.CustomerRepository.GetOne( gift.CustomerID );

                    email = customer.Email;
                }

                string subject;
                string body;
                // When the template cannot be filled, the store's CompanyEmail gets an error note
                // from the AutoSenderEmail address instead.
                if ( EmailTemplateTextVariable.ReplaceSubscriptionContentLinkText( order.OrderID, levelNumber.ToString(), order.StoreID, out subject, out body ) )
                {
                    WebUtilities.SendHtmlMail( from, email, subject, body, store );
                    success = true;
                }
                if ( !success )
                {
                    WebUtilities.SendMail( NamedConfig.AutoSenderEmail, from, "Error sending subscription content mail",
                        "Cannot send subscription content mail for order ID " + _orderID + ".\n" +
                        "Please check your email templates.", store );
                }
            }
        }

        /// <summary>
        /// Builds one plain-text line per downloadable item: its name, " Link:", then its download
        /// URL and a newline.
        /// </summary>
        public void SendDownloadEmailByOrderID()
        {
            Order order = DataAccessContext.OrderRepository.GetOne( _orderID );
            string userName = order.UserName;
            IList<OrderItem> listProduct =
                DataAccessContext.OrderItemRepository.GetByOrderID( _orderID );

            string files = string.Empty;
            Store store = DataAccessContext.StoreRepository.GetOne( order.StoreID );
            string from = DataAccessContext.Configurations.GetValue( "CompanyEmail", store );

            for ( int i = 0; i < listProduct.Count; i++ )
            {
                OrderItem item = listProduct[i];
                Product productInfo = ( Product )DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, item.ProductID, order.StoreID );

                if ( productInfo.IsDownloadable )
                {
                    files += item.Name + " Link:    ";
                    files += GetLinkProductDownload( productInfo.ProductID, userName, item.OrderItemID ) + "\n";
                }
            }


            // An order without downloadable items sends nothing. The recipient and the template
            // fallback work as in the subscription-content mail.
            if ( files != string.Empty )
            {
                bool success = false;

                GiftRegistry gift = DataAccessContextDeluxe.GiftRegistryRepository.GetOne( order.GiftRegistryID );
                string email;

                if ( gift.IsNull )
                    email = order.Email;
                else
                {
                    Customer customer = DataAccessContext.CustomerRepository.GetOne( gift.CustomerID );

                    email = customer.Email;
                }

                string subject;
                string body;
                if ( EmailTemplateTextVariable.ReplaceDownloadFileLinkText( files, order.StoreID, out subject, out body ) )
                {
                    WebUtilities.SendHtmlMail( from, email, subject, body, store );
                    success = true;
                }
                if ( !success )
                {
                    WebUtilities.SendMail( NamedConfig.AutoSenderEmail, from, "Error sending download link",
                        "Cannot send download link for order ID " + _orderID + ".\n" +
                        "Please check your email templates.", store );
                }
            }
        }

        #endregion
    }
}
