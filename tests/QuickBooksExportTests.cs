using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Web.Security;
using System.Xml.Linq;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.QuickBooks;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.QuickBooks;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Each test plays the Web Connector against QBWCServices (authenticate, then sendRequestXML
    /// and receiveResponseXML until 100, then closeConnection) while FakeQuickBooks answers the
    /// qbXML. The export reads store 12 only, so other tests' orders and products stay out.
    /// </summary>
    public class QuickBooksExportTests
    {
        private const string User = "qbsync";
        private const string Password = "qbsync-pass1!";
        private const string StoreID = "12";

        // One company file for every test, as one shop keeps one.
        private static readonly FakeQuickBooks _quickBooks = new FakeQuickBooks();
        /// <summary>
        /// Set once by the first constructor call and shared by later tests. xUnit runs the tests
        /// of one class one at a time, so this check-then-set needs no lock.
        /// </summary>
        private static string _categoryID;
        private readonly Culture _culture;
        private readonly QBWCServices _service = new QBWCServices();

        public QuickBooksExportTests()
        {
            // Only the constructor's effect is wanted; the instance is not kept.
            new TorvalioCartWebServices();
            _culture = DataAccessContext.CultureRepository.GetOne( "1" );
            if ( _categoryID != null )
                return;

            MembershipCreateStatus status;
            Membership.CreateUser( User, Password, "qb@example.com", null, null, true, out status );
            Roles.AddUserToRole( User, "Administrators" );

            Category root = new Category( _culture );
            root.Name = Unique( "QBRoot" );
            root = DataAccessContext.CategoryRepository.Save( root );
            Category category = new Category( _culture );
            category.Name = Unique( "QBCat" );
            category.RootID = root.CategoryID;
            category.ParentCategoryID = root.CategoryID;
            _categoryID = DataAccessContext.CategoryRepository.Save( category ).CategoryID;

            Store store = new Store();
            store.StoreID = StoreID;
            // The admin user and the exported store are set store-wide; the root category is set
            // for store 12 only.
            SetConfig( "QBTorvalioAdminUser", User, Store.Null );
            SetConfig( "QBSelectStoreExport", StoreID, Store.Null );
            SetConfig( "RootCategory", root.CategoryID, store );
        }

        private static string Unique( string prefix )
        {
            // The "N" format gives 32 hex digits with no hyphens. Eight of them keep names apart
            // across tests and runs, e.g. "QBRoot" plus 8 characters.
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 );
        }

        private static void SetConfig( string name, string value, Store store )
        {
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ name ], value, store );
        }

        private static Customer SaveCustomer( string firstName, string lastName, string city )
        {
            Customer customer = new Customer();
            customer.UserName = Unique( "qb" );
            customer.BillingAddress = new Address( firstName, lastName, "", "1 Main St", "", city, "CA", "90001", "US", "555", "" );
            customer.UseBillingAsShipping = true;
            return DataAccessContext.CustomerRepository.Save( customer );
        }

        private Product SaveProduct( string name, decimal price )
        {
            Product product = new Product( _culture );
            product.Name = name;
            product.Sku = name;
            product.CategoryIDs = new List<string> { _categoryID };
            // The price is set for store 12, the only store the export reads.
            product.SetPrice( StoreID, price, price, 0, 0, 0 );
            product.SetStockWithNoOption( 5 );
            return DataAccessContext.ProductRepository.Save( product );
        }

        private static Order SaveOrder( string customerID, params Product[] products )
        {
            Order order = new Order();
            order.CustomerID = customerID;
            order.StoreID = StoreID;
            order.Billing = new Address( "Ann", "Lee", "", "1 Main St", "", "Fresno", "CA", "90001", "US", "555", "" );
            order.Shipping = new ShippingAddress( order.Billing, true );
            // This cost is the "4.00" last line of the sales receipt.
            order.ShippingCost = 4m;
            order = DataAccessContext.OrderRepository.Save( order );
            foreach ( Product product in products )
            {
                OrderItem item = new OrderItem();
                item.OrderID = order.OrderID;
                item.ProductID = product.ProductID;
                item.Name = product.Name;
                // The order lines ignore the product price: 2 × 10 gives the "20.00" receipt line
                // even for a pen priced at 3.
                item.Quantity = 2;
                item.UnitPrice = 10m;
                DataAccessContext.OrderItemRepository.Save( item );
            }
            return order;
        }

        /// <summary>
        /// One Web Connector session to 100; answers the progress each response reported.
        /// </summary>
        private List<int> RunSession()
        {
            // Element 0 is the ticket for later calls. Element 1 must be empty here; the SOAP test
            // below expects "nvu" in it for a wrong password.
            string[] auth = _service.authenticate( User, Password );
            Assert.Equal( "", auth[ 1 ] );
            List<int> progress = new List<int>();
            // The empty list lets the first pass run. The loop ends at the first progress of 100
            // or more.
            while ( progress.Count == 0 || progress.Last() < 100 )
            {
                // The arguments are ticket, host response, company file, country, and qbXML major
                // and minor version 7.0. The last error becomes the failure message.
                string request = _service.sendRequestXML( auth[ 0 ], "", "", "US", 7, 0 );
                Assert.True( request.StartsWith( "<?xml version=\"1.0\" encoding=\"Windows-1252\"?>\r\n<?qbxml version=\"7.0\"?>" ),
                    _service.getLastError( auth[ 0 ] ) );
                // receiveResponseXML answers the percent done; anything not above 0 fails with the
                // service's last error.
                int done = _service.receiveResponseXML( auth[ 0 ], _quickBooks.Answer( request ), "", "" );
                Assert.True( done > 0, _service.getLastError( auth[ 0 ] ) );
                progress.Add( done );
            }
            Assert.Equal( "OK", _service.closeConnection( auth[ 0 ] ) );
            // Progress may repeat but must never go back.
            Assert.Equal( progress.OrderBy( p => p ), progress );
            return progress;
        }

        private static QuickBooksLog LastLog()
        {
            // The highest log ID is taken to be the session just run.
            return DataAccessContextDeluxe.QuickBooksLogRepository.GetOne(
                DataAccess.ExecuteScalar( "SELECT MAX(QBLogID) FROM QuickBooksLog; " ) );
        }

        [Fact]
        public void CustomersAreAddedThenModifiedAndARefusedOneIsLogged()
        {
            string last = Unique( "Lee" );
            Customer ann = SaveCustomer( "Ann", last, "Fresno" );
            Customer bob = SaveCustomer( "Bob", last, "Tulare" );
            Customer refused = SaveCustomer( "Rita", last, "Selma" );
            // The fake refuses an add of this full name with status 3100, so Rita stays unexported
            // and the log records a failure.
            _quickBooks.Refused.Add( "Rita " + last );
            // An order of customer "0" brings the anonymous customer into the export, and its list
            // ID is checked below.
            SaveOrder( "0" );

            Assert.Contains( 32, RunSession() );

            ann = DataAccessContext.CustomerRepository.GetOne( ann.CustomerID );
            Assert.True( ann.IsQBExported );
            Assert.Equal( "Ann " + last, (string)_quickBooks.Find( ann.QBListID ).Element( "Name" ) );
            Assert.True( DataAccessContext.CustomerRepository.GetOne( bob.CustomerID ).IsQBExported );
            Assert.False( DataAccessContext.CustomerRepository.GetOne( refused.CustomerID ).IsQBExported );
            QuickBooksLog log = LastLog();
            Assert.Contains( log.QuickBooksLogItem, i => i.StatusCode == "3100" && i.QBExportType == "CustomerAdd" );
            // The counts are lower bounds, since the session may also export customers this test
            // did not make.
            Assert.Contains( log.QuickBooksLogSummary, s => s.QBExportType == "CustomerAdd" && s.SuccessCount >= 2 && s.FailureCount >= 1 );
            Assert.NotEqual( "", DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ) );

            // With modify on, the query step's edit sequence goes with the changed address; a
            // customer renamed in QuickBooks, whom the query by name misses, is left out.
            _quickBooks.Find( DataAccessContext.CustomerRepository.GetOne( bob.CustomerID ).QBListID ).Element( "FullName" ).Value = "Robert " + last;
            ann.BillingAddress = new Address( "Ann", last, "", "9 New Rd", "", "Visalia", "CA", "93277", "US", "555", "" );
            DataAccessContext.CustomerRepository.Save( ann );
            SaveOrder( "0" );
            SetConfig( "QBEnableCustomerModify", "True", Store.Null );
            try
            {
                Assert.Contains( 24, RunSession() );
            }
            finally
            {
                // Switched back off even on failure, so the other tests run with modify off.
                SetConfig( "QBEnableCustomerModify", "False", Store.Null );
            }
            XElement record = _quickBooks.Find( ann.QBListID );
            Assert.Equal( "Visalia", (string)record.Element( "BillAddress" ).Element( "City" ) );
            // Added at edit sequence 1, then raised by one modify to 2.
            Assert.Equal( "2", (string)record.Element( "EditSequence" ) );
        }

        [Fact]
        public void ProductsAreAddedThenModified()
        {
            Product mug = SaveProduct( Unique( "Mug" ), 12.5m );
            Product cup = SaveProduct( Unique( "Cup" ), 8m );
            SaveOrder( "0" );

            Assert.Contains( 64, RunSession() );

            string mugListID = DataAccessContext.ProductRepository.GetOne( _culture, mug.ProductID, StoreID ).QBListID;
            XElement record = _quickBooks.Find( mugListID );
            Assert.Equal( mug.Name, (string)record.Element( "Name" ) );
            Assert.StartsWith( "ProductID: " + mug.ProductID + " ", (string)record.Descendants( "Desc" ).Single() );
            Assert.Equal( 12.5m, (decimal)record.Descendants( "Price" ).Single() );
            Assert.NotEqual( "", DataAccessContext.ProductRepository.GetOne( _culture, cup.ProductID, StoreID ).QBListID );
            Assert.Contains( LastLog().QuickBooksLogSummary, s => s.QBExportType == "ProductAdd" && s.SuccessCount >= 2 );

            // A product renamed in QuickBooks, which the query by name misses, is left out of the
            // modify step.
            _quickBooks.Find( DataAccessContext.ProductRepository.GetOne( _culture, cup.ProductID, StoreID ).QBListID ).Element( "FullName" ).Value = "Renamed " + cup.Name;
            mug = DataAccessContext.ProductRepository.GetOne( _culture, mug.ProductID, StoreID );
            mug.SetPrice( StoreID, 14m, 14m, 0, 0, 0 );
            DataAccessContext.ProductRepository.Save( mug );
            SaveOrder( "0" );
            SetConfig( "QBEnableProductModify", "True", Store.Null );
            try
            {
                Assert.Contains( 56, RunSession() );
            }
            finally
            {
                SetConfig( "QBEnableProductModify", "False", Store.Null );
            }
            // record is the same element the fake changed in place, so it shows the new price
            // without another Find.
            Assert.Equal( 14m, (decimal)record.Descendants( "Price" ).Single() );
            Assert.Equal( "2", (string)record.Element( "EditSequence" ) );
        }

        [Fact]
        public void OrdersAreAddedAsSalesReceiptsOfTheirCustomersAndItems()
        {
            Product pen = SaveProduct( Unique( "Pen" ), 3m );
            string last = Unique( "Orr" );
            Order order = SaveOrder( SaveCustomer( "Cy", last, "Fresno" ).CustomerID, pen );
            Order anonymous = SaveOrder( "0", pen );

            Assert.Equal( 100, RunSession().Last() );

            order = DataAccessContext.OrderRepository.GetOne( order.OrderID );
            Assert.True( order.IsQBExported );
            XElement receipt = _quickBooks.Find( order.QBTxnID );
            Assert.Equal( "Cy " + last, (string)_quickBooks.Find( (string)receipt.Element( "CustomerRef" ).Element( "ListID" ) ).Element( "Name" ) );
            // qbXML elements are ordered, and the fake keeps the order the export sent.
            Assert.True( receipt.Element( "ItemSalesTaxRef" ).IsBefore( receipt.Element( "Memo" ) ) );
            XElement[] lines = receipt.Elements( "SalesReceiptLineAdd" ).ToArray();
            Assert.Equal( pen.Name, (string)_quickBooks.Find( (string)lines[ 0 ].Element( "ItemRef" ).Element( "ListID" ) ).Element( "Name" ) );
            // The first line is 2 × 10 and the last is the shipping cost of 4.
            Assert.Equal( new[] { "20.00", "0.00", "4.00" }, lines.Select( l => (string)l.Element( "Amount" ) ) );
            XElement anonymousReceipt = _quickBooks.Find( DataAccessContext.OrderRepository.GetOne( anonymous.OrderID ).QBTxnID );
            Assert.Equal( "Online Anonymous", (string)_quickBooks.Find(
                (string)anonymousReceipt.Element( "CustomerRef" ).Element( "ListID" ) ).Element( "Name" ) );
            Assert.Contains( LastLog().QuickBooksLogSummary, s => s.QBExportType == "OrderAdd" && s.SuccessCount >= 2 );
        }

        [Fact]
        public void AWrongPasswordIsRefusedOverSoap()
        {
            // Port 0 lets the system pick a free port. It is freed again at once so the host can
            // bind it.
            TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            Uri address = new Uri( "http://127.0.0.1:" + ( (IPEndPoint)listener.LocalEndpoint ).Port + "/QBWCServices" );
            listener.Stop();
            string answer = null;
            Exception error = null;

            // As in ServiceHostTests, the host lives on a thread of its own.
            Thread thread = new Thread( delegate()
            {
                try
                {
                    using ( ServiceHost host = new ServiceHost( typeof( QBWCServices ), address ) )
                    {
                        host.AddServiceEndpoint( typeof( QBWCServices ), new BasicHttpBinding(), "" );
                        host.Open();
                        WebClient client = new WebClient();
                        client.Headers.Add( "Content-Type", "text/xml; charset=utf-8" );
                        // The quoted SOAPAction must match the authenticate operation's action, or
                        // the host rejects the call.
                        client.Headers.Add( "SOAPAction", "\"http://developer.intuit.com/authenticate\"" );
                        answer = client.UploadString( address,
                            "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                            "<authenticate xmlns=\"http://developer.intuit.com/\"><strUserName>" + User +
                            "</strUserName><strPassword>wrong</strPassword></authenticate></s:Body></s:Envelope>" );
                    }
                }
                catch ( Exception ex )
                {
                    error = ex;
                }
            } );
            thread.Start();
            thread.Join();

            // An exception on the host thread is only kept, so it is checked here after Join.
            Assert.Null( error );
            XNamespace qb = "http://developer.intuit.com/";
            // A wrong password gives an empty ticket and "nvu".
            Assert.Equal( new[] { "", "nvu" },
                XDocument.Parse( answer ).Descendants( qb + "authenticateResult" ).Elements( qb + "string" ).Select( e => e.Value ) );
        }

        /// <summary>
        /// QuickBooks' part of the exchange (a desktop program, not here): it keeps customers,
        /// items and sales receipts as qbXML Ret elements and answers each request of a set. An
        /// add of a name in Refused gets QuickBooks' error status for a name in use (3100); a
        /// modify needs the record's current edit sequence.
        /// </summary>
        private class FakeQuickBooks
        {
            public readonly List<XElement> Records = new List<XElement>();
            public readonly List<string> Refused = new List<string>();

            public XElement Find( string id )
            {
                // The first child is the record's ListID or TxnID. Single throws when no record,
                // or more than one, has the ID.
                return Records.Single( r => (string)r.Elements().First() == id );
            }

            public string Answer( string requestXml )
            {
                XElement answers = new XElement( "QBXMLMsgsRs" );
                // Every request in the set is answered, in the order sent.
                foreach ( XElement request in XDocument.Parse( requestXml ).Root.Element( "QBXMLMsgsRq" ).Elements() )
                    answers.Add( AnswerOne( request ) );
                return "<?xml version=\"1.0\" ?>\r\n<?qbxml version=\"7.0\"?>\r\n" + new XElement( "QBXML", answers );
            }

            private static bool InRange( string name, XElement range )
            {
                // Bounds are inclusive and case-insensitive.
                return StringComparer.OrdinalIgnoreCase.Compare( name, (string)range.Element( "FromName" ) ) >= 0 &&
                    StringComparer.OrdinalIgnoreCase.Compare( name, (string)range.Element( "ToName" ) ) <= 0;
            }

            private XElement AnswerOne( XElement request )
            {
                // The trailing "Rq" is cut: "CustomerQueryRq" becomes "CustomerQuery".
                string kind = request.Name.LocalName.Substring( 0, request.Name.LocalName.Length - 2 );
                // A 5-letter "Query" or a 3-letter "Add" or "Mod" is cut: "CustomerQuery" and
                // "CustomerMod" both give "Customer". A query has no body element, so body stays
                // null for it.
                string entity = kind.Substring( 0, kind.Length - ( kind.EndsWith( "Query" ) ? 5 : 3 ) );
                XElement body = request.Element( kind );
                List<XElement> found = new List<XElement>();
                string status = "0";

                if ( kind.EndsWith( "Query" ) )
                {
                    XElement range = request.Element( "NameRangeFilter" );
                    // With no name range, a query matches by ListID; with one, it matches by
                    // FullName within the range.
                    found = Records.Where( r => r.Name == entity + "Ret" && ( range == null
                        ? (string)r.Element( "ListID" ) == (string)request.Element( "ListID" )
                        : InRange( (string)r.Element( "FullName" ), range ) ) ).ToList();
                    // A query that finds nothing answers status 1, with Error severity.
                    if ( found.Count == 0 )
                        status = "1";
                }
                else if ( kind.EndsWith( "Add" ) )
                {
                    if ( Refused.Contains( (string)body.Element( "Name" ) ) )
                        status = "3100";
                    else
                    {
                        // The ID is the record count plus 1, e.g. "3-QB" for the third record.
                        // Records never shrink, so IDs never repeat. The ID comes first because
                        // Find reads the first child.
                        found.Add( new XElement( entity + "Ret",
                            new XElement( entity == "SalesReceipt" ? "TxnID" : "ListID", ( Records.Count + 1 ) + "-QB" ),
                            new XElement( "EditSequence", 1 ),
                            body.Element( "Name" ) == null ? null : new XElement( "FullName", (string)body.Element( "Name" ) ),
                            body.Elements() ) );
                        Records.Add( found[ 0 ] );
                    }
                }
                else
                {
                    XElement record = Find( (string)body.Element( "ListID" ) );
                    // A stale edit sequence answers 3200 and leaves the record unchanged.
                    if ( (string)record.Element( "EditSequence" ) != (string)body.Element( "EditSequence" ) )
                        status = "3200";
                    else
                    {
                        // The body is taken to start with ListID and EditSequence; Skip(2) drops
                        // them. The ListID stays first for Find, and the edit sequence goes up by
                        // one.
                        record.ReplaceNodes( body.Element( "ListID" ), new XElement( "EditSequence", (int)record.Element( "EditSequence" ) + 1 ),
                            new XElement( "FullName", (string)body.Element( "Name" ) ), body.Elements().Skip( 2 ) );
                        found.Add( record );
                    }
                }

                // The answer holds copies, so the stored records never become children of the
                // reply.
                return new XElement( kind + "Rs", new XAttribute( "statusCode", status ),
                    new XAttribute( "statusSeverity", status == "0" ? "Info" : "Error" ),
                    new XAttribute( "statusMessage", status == "0" ? "Status OK" : "Refused" ),
                    found.Select( r => new XElement( r ) ) );
            }
        }
    }
}
