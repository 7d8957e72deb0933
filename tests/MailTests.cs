using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.WebUI;
using Torvalio.WebUI;
using Torvalio.WebUI.Orders;
using Xunit;

namespace Torvalio.Tests
{
    public class MailTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own catcher and port,
        /// and its own Dispose.
        /// </summary>
        private readonly MailCatcher _mail = new MailCatcher();
        private readonly Customer _customer;
        private readonly ShippingOption _shipping;

        public MailTests()
        {
            Storefront.BeginRequest();
            // Points the shop's mail sender at this test's catcher.
            Storefront.SetConfigs( "SmtpPort", _mail.Port.ToString() );
            _customer = Storefront.SaveCustomer();
            // A fixed option with no charge, so order totals hold only the items.
            _shipping = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 0, 0, 0 );
        }

        public void Dispose()
        {
            _mail.Dispose();
        }

        private static string InsertRow( string sql, params object[] values )
        {
            // Each value is passed as a string parameter. The SELECT returns the identity of the
            // inserted row.
            return DataAccess.ExecuteScalar( sql + " SELECT @@Identity;",
                values.Select( v => DataAccess.CreateParameterString( v.ToString() ) ).ToArray() );
        }

        /// <summary>
        /// A product whose purchase grants a subscription level for the given days.
        /// </summary>
        private static Product SaveSubscriptionProduct( int level, int days )
        {
            string levelID = InsertRow( "INSERT INTO SubscriptionLevel ( [Level] ) VALUES ( @Level );", level );
            Product product = Storefront.SaveProduct( Storefront.Unique( "Club" ), 30, 10, 0, "0" );
            // Range is the subscription length in days; the first test expects EndDate to be today
            // plus this value.
            DataAccess.ExecuteNonQuery( "INSERT INTO ProductSubscription ( ProductID, SubscriptionLevelID, [Range] ) VALUES ( @ProductID, @LevelID, @Range );",
                DataAccess.CreateParameterString( product.ProductID ), DataAccess.CreateParameterString( levelID ),
                DataAccess.CreateParameterInt32( days ) );
            return product;
        }

        [Fact]
        public void PaymentCompleteMailsGiftCodesDownloadLinksAndSubscriptionContentAndCreditsThePurchase()
        {
            // RewardPoints 0.1 earns points worth 10% of the subtotal.
            Storefront.SetConfigs( "PointSystemEnabled", "True", "RewardPoints", "0.1" );
            Storefront.SaveEmailTemplate( "Gift Certificate Code", "Gifts of order [OrderNo]", "Your codes: [Url]" );
            Storefront.SaveEmailTemplate( "e-Good Download Link", "Your downloads", "Download: [DownloadLinks]" );
            Storefront.SaveEmailTemplate( "Subscription Content Link", "Order [OrderNo]", "Level [SubscriptionLevel] is open" );
            GiftCertificateProduct card = new GiftCertificateProduct( Storefront.Culture );
            card.Name = card.Sku = Storefront.Unique( "Card" );
            card.GiftAmount = 15;
            card.SetPrice( Store.RegularStoreID, 15, 15, 0, 0, 0 );
            card.UseInventory = false;
            card = (GiftCertificateProduct)DataAccessContext.ProductRepository.Save( card );
            Product book = Storefront.SaveProduct( Storefront.Unique( "Book" ), 5, 10, 0, "0" );
            book.IsDownloadable = true;
            book = DataAccessContext.ProductRepository.Save( book );
            Product club = SaveSubscriptionProduct( 2, 30 );
            Cart cart = StoreContext.ShoppingCart;
            cart.AddItem( Storefront.Reload( card ), 1, new CartItemGiftDetails( "Bo", "", false, 0 ), false );
            cart.AddItem( Storefront.Reload( book ), 1 );
            cart.AddItem( Storefront.Reload( club ), 1 );
            // Subtotal: card 15 + book 5 + club 30 = 50.
            Order order = Storefront.CheckOut( _customer, _shipping, "Bank Transfer" );

            // One call marks the order paid, sends all three mails and applies both points and
            // subscription.
            new OrderNotifyService( order.OrderID ).ProcessPaymentComplete();

            Order paid = DataAccessContext.OrderRepository.GetOne( order.OrderID );
            Assert.True( paid.PaymentComplete && paid.IsPointApplied && paid.IsSubscriptionApplied );
            Mail[] mails = _mail.Messages.ToArray();
            // The mails come in this order: gift codes, then download links, then subscription
            // content.
            Assert.Equal( new[] { "Gifts of order " + order.OrderID, "Your downloads", "Order " + order.OrderID }, mails.Select( m => m.Subject ) );
            Assert.All( mails, m => Assert.Equal( _customer.Email, m.To ) );
            GiftCertificate gift = DataAccessContext.GiftCertificateRepository.GetAllByOrderID( order.OrderID ).Single();
            Assert.Contains( "Gift Certitficate value : $15.00<br/>" + UrlPath.StorefrontUrl + "GiftCertificate.aspx?Code=" + gift.UrlParameter, mails[ 0 ].Body );
            OrderItem bookItem = paid.OrderItems.Single( i => i.ProductID == book.ProductID );
            // The key runs to the first whitespace. It is URL-decoded before it is verified.
            Match link = Regex.Match( mails[ 1 ].Body, "Download: " + Regex.Escape( bookItem.Name ) +
                " Link:    " + Regex.Escape( UrlPath.StorefrontUrl ) + "FileDownloadManager\\.aspx\\?ProductID=" + book.ProductID + "&OrderItemID=" + bookItem.OrderItemID + "&Key=([^\\s]+)" );
            Assert.True( link.Success, mails[ 1 ].Body );
            string error;
            Assert.Equal( DownloadKey.VerifyStatus.OK, new DownloadKey( book.ProductID, _customer.UserName, bookItem.OrderItemID )
                .VerifyKey( HttpUtility.UrlDecode( link.Groups[ 1 ].Value ), out error ) );
            // The same key fails for another user name, because the key is bound to the buyer.
            Assert.Equal( DownloadKey.VerifyStatus.InvalidUser, new DownloadKey( book.ProductID, "someone", bookItem.OrderItemID )
                .VerifyKey( HttpUtility.UrlDecode( link.Groups[ 1 ].Value ), out error ) );
            Assert.Equal( "Level 2 is open", mails[ 2 ].Body );
            CustomerSubscription subscription = DataAccessContextDeluxe.CustomerSubscriptionRepository
                .GetCustomerSubscriptionsByCustomerID( _customer.CustomerID ).Single();
            // Range 30 from SaveSubscriptionProduct gives today + 30 days.
            Assert.Equal( DateTime.Today.AddDays( 30 ), subscription.EndDate );
            Assert.True( subscription.IsActive );
            // 10% of the 50 subtotal.
            Assert.Equal( 5, paid.PointEarned );
            // The sum over all of the customer's rows is 5, so the points were credited once.
            Assert.Equal( "5", DataAccess.ExecuteScalar( "SELECT SUM( Point ) FROM CustomerRewardPoint WHERE CustomerID = @CustomerID;",
                DataAccess.CreateParameterString( _customer.CustomerID ) ) );
        }

        [Fact]
        public void GiftRegistryOwnerIsToldOfAnOrderForTheRegistryAndGetsItsSubscription()
        {
            Customer owner = Storefront.SaveCustomer();
            // NotifyNewOrder = 1 asks for the registry owner to be told of orders for the
            // registry.
            string registryID = InsertRow( "INSERT INTO GiftRegistry ( CustomerID, EventName, NotifyNewOrder ) VALUES ( @CustomerID, @EventName, 1 );",
                owner.CustomerID, "Wedding" );
            Storefront.SaveEmailTemplate( "Order Confirmation", "Order [OrderNo]", "[OrderDetails]" );
            Storefront.SaveEmailTemplate( "Gift Registry Purchase Notification", "A gift for you", "[OrderDetails]" );
            Product club = SaveSubscriptionProduct( 1, 10 );
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( club ), 1 );
            // The registry is set before checkout so that the order is placed for it.
            StoreContext.CheckoutDetails.SetGiftRegistryID( registryID );
            Order order = Storefront.CheckOut( _customer, _shipping, "Bank Transfer" );
            OrderNotifyService notify = new OrderNotifyService( order.OrderID );

            notify.SendOrderEmail();
            notify.UpdateCustomerSubscription( DataAccessContext.OrderRepository.GetOne( order.OrderID ) );
            // Again, as for a second order: the owner's subscription is found and kept single.
            notify.UpdateCustomerSubscription( DataAccessContext.OrderRepository.GetOne( order.OrderID ) );

            Mail[] mails = _mail.Messages.ToArray();
            // Three mails: the buyer's confirmation, the shop's copy, then the owner's notice.
            Assert.Equal( new[] { _customer.Email, "shop@example.com", owner.Email }, mails.Select( m => m.To ) );
            Assert.Contains( "Buyer Name: Ann Lee<br/><br/>*****  Items in this order  *****<br/><br/>No: 1<br/>Name: " + club.Name +
                "<br/>Quantity: 1", mails[ 2 ].Body );
            // The subscription goes to the registry owner only, never to the buyer who paid.
            Assert.Single( DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID( owner.CustomerID ) );
            Assert.Empty( DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID( _customer.CustomerID ) );
        }

        [Fact]
        public void TemplatesAreReadFromTheSiteAndTheInvoiceFromTheStore()
        {
            Storefront.SetConfigs( "CompanyName", "Shop Inc", "CompanyAddress", "1 Shop St", "CompanyCity", "Fresno", "CompanyState", "CA",
                "CompanyCountry", "US", "CompanyZip", "93650", "CompanyPhone", "555", "CompanyFax", "" );
            Storefront.SaveEmailTemplate( "Advanced Invoice Layout", "", "Invoice [OrderID] for [FirstName]: [OrderItem] Total [Total]" );
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 10, 0, "0" );
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( pen ), 3 );
            Order order = Storefront.CheckOut( _customer, _shipping, "Bank Transfer" );
            // MapPath needs the request context from BeginRequest. The folder may not exist yet.
            string folder = HttpContext.Current.Server.MapPath( "~/" ) + EmailTemplates.TemplateFolder;
            Directory.CreateDirectory( folder );
            File.WriteAllText( Path.Combine( folder, "LinksSubject.txt" ), "Links" );
            File.WriteAllText( Path.Combine( folder, "LinksBody.txt" ), "one\ntwo" );

            string subject, body;
            Assert.True( EmailTemplates.ReadTemplate( "LinksSubject.txt", "LinksBody.txt", out subject, out body ) );
            // A newline in a body file becomes "<BR />".
            Assert.Equal( "one<BR />two", body );
            // A missing subject file makes ReadTemplate return false.
            Assert.False( EmailTemplates.ReadTemplate( "Missing.txt", "LinksBody.txt", out subject, out body ) );
            // 3 pens at 10 = 30. Shipping is free, so the total is also 30.
            Assert.Equal( "Invoice " + order.OrderID + " for Ann: <tr ><td align=\"center\">" + pen.ProductID + "</td><td align=\"left\">" +
                pen.Name + "</td><td align=\"right\">3</td><td align=\"right\">$10.00</td><td align=\"right\">$30.00</td></tr> Total $30.00",
                EmailTemplates.ReadInvoiceTemplate( order.OrderID, StoreContext.Culture, StoreContext.Currency ) );
        }
    }
}
