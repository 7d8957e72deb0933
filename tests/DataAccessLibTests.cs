using System;
using System.Data;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Torvalio.WebUI.DataAccessCache;
using Xunit;

namespace Torvalio.Tests
{
    public class DataAccessLibTests
    {
        /// <summary>
        /// The instance is discarded; only its construction matters here.
        /// </summary>
        public DataAccessLibTests()
        {
            new TorvalioCartWebServices();
        }

        /// <summary>
        /// The first 8 hex digits of the GUID.
        /// </summary>
        private static string Unique( string prefix )
        {
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 );
        }

        /// <summary>
        /// The reviews' FullName is built from these first and last names, for example "Ann Lee".
        /// </summary>
        private static string SaveCustomer( string firstName, string lastName )
        {
            Customer customer = new Customer();
            customer.UserName = Unique( firstName );
            customer.BillingAddress = new Address( firstName, lastName, "", "1 Elm St", "", "Tempe", "AZ", "85281", "US", "555", "" );
            return DataAccessContext.CustomerRepository.Save( customer ).CustomerID;
        }

        // The caches serve from memory when their setting is on, as a seeded store has it.
        private static void EnableCaching( string settingName )
        {
            // A setting that is already on, as in a seeded store, is left untouched.
            if ( DataAccessContext.Configurations.GetBoolValueNoThrow( settingName ) )
                return;
            Configuration setting = new Configuration( settingName );
            setting.Values.Add( new ConfigurationValue( "0", "0" ) );
            setting.Values[ 0 ].ItemValue = "True";
            setting.Descriptions.Add( new ConfigurationDescription( "1" ) );
            DataAccessContext.ConfigurationRepository.Save( setting );
            // Without this, the configuration cache would keep serving the old value of the
            // setting.
            DataAccessContext.ClearConfigurationCache();
        }

        [Fact]
        public void OrderNotesAreCreatedAndReadBackByOrder()
        {
            // A random numeric order ID keeps notes from earlier runs out of the count of 2.
            string orderID = new Random().Next( 100000, 999999 ).ToString();
            string first = OrderNoteAccess.Create( orderID, "alice", "Packed" );
            string second = OrderNoteAccess.Create( orderID, "bob", "Shipped" );

            DataTable notes = OrderNoteAccess.GetByOrderID( orderID, "NoteID" );

            // Notes created one after the other get adjacent keys. A note written in between by
            // anything else would fail this.
            Assert.Equal( Int32.Parse( first ) + 1, Int32.Parse( second ) );
            Assert.Equal( 2, notes.Rows.Count );
            // Rows.Find works because NoteID is the table's key, read as an int.
            Assert.Equal( "Packed", notes.Rows.Find( Int32.Parse( first ) )[ "OrderNote" ] );
            // Sorted by NoteID, so bob's later note is the second row.
            Assert.Equal( "bob", notes.Rows[ 1 ][ "Author" ] );
        }

        [Fact]
        public void PagesAreCreatedListedRenamedAndDeleted()
        {
            string id = "P" + new Random().Next( 100000, 999999 );
            PageAccess.Create( id, "/" + id + ".aspx" );
            Assert.Throws<Torvalio.Shared.DataAccess.DuplicatedPrimaryKeyException>(
                () => PageAccess.Create( id, "/other.aspx" ) );
            // Only checks that at least one row has the new ID.
            Assert.Contains( PageAccess.GetAll( "PageID" ).Select( "PageID = '" + id + "'" ), r => true );

            PageAccess.Update( id, id + "X", "/renamed.aspx" );
            Assert.Equal( id + "X", PageAccess.GetIDByPath( "/renamed.aspx" ) );
            // After renaming, the old ID no longer has a path.
            Assert.Null( PageAccess.GetPathByID( id ) );

            // A new ID on the page's own path is no clash; another page's path is.
            PageAccess.Update( id + "X", id + "Y", "/renamed.aspx" );
            Assert.Equal( id + "Y", PageAccess.GetIDByPath( "/renamed.aspx" ) );
            // The original ID comes back so its update onto another page's path can clash.
            PageAccess.Create( id, "/" + id + ".aspx" );
            Assert.Throws<Torvalio.Shared.DataAccess.DuplicatedPrimaryKeyException>(
                () => PageAccess.Update( id, id, "/renamed.aspx" ) );

            PageAccess.Delete( id );
            PageAccess.Delete( id + "Y" );
            // GetIDByPath returns "0" when no page has the path.
            Assert.Equal( "0", PageAccess.GetIDByPath( "/renamed.aspx" ) );
        }

        [Fact]
        public void ReviewsAreListedWithReviewersNamesEnabledAndDeleted()
        {
            string productID = Unique( "P" );
            string ann = SaveCustomer( "Ann", "Lee" );
            string bob = SaveCustomer( "Bob", "Ray" );
            string first = CustomerReviewAccess.Create( productID, "1", ann, 4, true, "Good", "Works well" );
            string second = CustomerReviewAccess.Create( productID, "1", bob, 0, false, "Meh", "No rating" );

            DataTable enabled = CustomerReviewAccess.GetByEnabled( true, productID, "1" );
            Assert.Equal( "Ann Lee", enabled.Rows.Cast<DataRow>().Single()[ "FullName" ] );
            Assert.Equal( "1", CustomerReviewAccess.GetNumberOfRating( productID ) );

            CustomerReviewAccess.Update( second, productID, "1", bob, 5, DateTime.Now, true, "Better", "Now rated" );
            Assert.Equal( new[] { "Ann Lee", "Bob Ray" },
                CustomerReviewAccess.GetByEnabled( true, productID ).Rows.Cast<DataRow>().Select( r => ( string ) r[ "FullName" ] ) );
            // After the update Bob rates 5, so the average is (4 + 5) / 2 = 4.5.
            Assert.Equal( 4.5, CustomerReviewAccess.GetAverageRating( productID ) );
            Assert.True( CustomerReviewAccess.GetDetails( second, "1" ).IsEnabled );

            CustomerReviewAccess.Delete( first );
            // A deleted review still gives back a details object, with a null ReviewID.
            Assert.Null( CustomerReviewAccess.GetDetails( first ).ReviewID );
            Assert.Equal( productID, CustomerReviewAccess.GetProductIDByReviewID( second ) );

            // The reviews of a product that doesn't exist: none listed, no rating.
            Assert.Equal( 0, CustomerReviewAccess.GetByEnabled( true, "no-such-product" ).Rows.Count );
            Assert.Equal( 0, CustomerReviewAccess.GetAverageRating( "no-such-product" ) );
            Assert.Equal( "0", CustomerReviewAccess.GetNumberOfRating( "no-such-product" ) );
        }

        [Fact]
        public void TrackingMessagesAreCreatedAndReadByOrder()
        {
            string orderID = Unique( "O" );
            string first = OrderTrackingAccess.Create( orderID, "Ann", "ann@example.com", "Where is it?" );
            OrderTrackingAccess.Create( orderID, "Shop", "shop@example.com", "On its way" );
            OrderTrackingAccess.Create( Unique( "O" ), "Bob", "bob@example.com", "Other order" );

            // "TrackingID DESC" puts the later message, Shop, first.
            DataTable rows = OrderTrackingAccess.GetByOrderID( orderID, "TrackingID DESC" );

            Assert.Equal( new[] { "Shop", "Ann" }, rows.Rows.Cast<DataRow>().Select( r => ( string ) r[ "SenderName" ] ) );
            Assert.Equal( "Where is it?", rows.Rows.Find( Int32.Parse( first ) )[ "Message" ] );
            // GetAll covers every order, so earlier rows can push the count above 3.
            Assert.True( OrderTrackingAccess.GetAll( "" ).Rows.Count >= 3 );
        }

        [Fact]
        public void SearchLogKeepsKeywordsDatesAndFound()
        {
            string keyword = Unique( "K" );
            SearchLogAccess.Create( keyword, new DateTime( 2024, 3, 5, 10, 30, 0 ), true );
            // This overload stamps the current time, which is checked by date only.
            SearchLogAccess.Create( keyword, false );

            DataTable rows = DataAccess.ExecuteSelect(
                "SELECT SearchDate, IsFound FROM SearchLog WHERE Keyword = @Keyword ORDER BY SearchLogID",
                DataAccess.CreateParameterString( keyword ) );

            Assert.Equal( new DateTime( 2024, 3, 5, 10, 30, 0 ), rows.Rows[ 0 ][ "SearchDate" ] );
            Assert.Equal( true, rows.Rows[ 0 ][ "IsFound" ] );
            Assert.Equal( DateTime.Today, ( ( DateTime ) rows.Rows[ 1 ][ "SearchDate" ] ).Date );
            Assert.Equal( false, rows.Rows[ 1 ][ "IsFound" ] );

            SearchLogAccess.DeleteAll();
            // ExecuteScalar's result is compared as the string "0".
            Assert.Equal( "0", DataAccess.ExecuteScalar( "SELECT COUNT(*) FROM SearchLog" ) );
        }

        [Fact]
        public void LanguageTextsAreKeptPerPageAndCulture()
        {
            // With caching on, the cache keeps returning the table it first read, which the
            // deletion check below relies on.
            EnableCaching( "LanguageCachingEnabled" );
            string page = Unique( "L" );
            LanguageTextAccess.Create( page, "1", "Hello", "Hello" );
            LanguageTextAccess.Create( page, "2", "Hello", "Sawasdee" );
            LanguageTextAccess.CreateGlobal( "2", Unique( "G" ), "Global text" );
            // The same page, culture and key name a second time is a duplicate key.
            Assert.Throws<DuplicatedPrimaryKeyException>( () => LanguageTextAccess.Create( page, "1", "Hello", "Again" ) );

            DataTable thai = LanguageTextAccessCache.Instance.GetTextByPage( page, "2" );
            // The table's key is page, culture and key name, in that order.
            Assert.Equal( "Sawasdee", thai.Rows.Find( new object[] { page, "2", "Hello" } )[ "TextData" ] );
            // A page's listing for a culture also carries the global texts of that culture.
            Assert.Contains( thai.Rows.Cast<DataRow>(), r => ( string ) r[ "PageID" ] == LanguageTextAccess.GlobalID );
            Assert.Equal( 2, LanguageTextAccess.GetTextByKeyname( page, "Hello" ).Select( "PageID = '" + page + "'" ).Length );

            // Renames key "Hello" to "Hi" for culture "1", so the old key reads back null.
            LanguageTextAccess.CreateOrUpdate( page, "1", "Hello", "1", "Hi", "Hi there" );
            Assert.Equal( "Hi there", LanguageTextAccess.GetTextData( page, "1", "Hi" ) );
            Assert.Null( LanguageTextAccess.GetTextData( page, "1", "Hello" ) );

            LanguageTextAccess.DeleteByPageID( page );
            // DeleteByPageID doesn't reach the cache; the same table object comes back.
            Assert.Same( thai, LanguageTextAccessCache.Instance.GetTextByPage( page, "2" ) );
            LanguageTextAccessCache.ClearCache();
            // Only after ClearCache does a fresh read miss the deleted page.
            Assert.Empty( LanguageTextAccessCache.Instance.GetTextByPage( page, "2" ).Select( "PageID = '" + page + "'" ) );
        }

        [Fact]
        public void AdminMenuIsListedByEachAdminsPermissions()
        {
            EnableCaching( "AdminCachingEnabled" );
            string pageA = Unique( "MA" ), pageB = Unique( "MB" );
            string adminA = Unique( "A" ), adminB = Unique( "B" );
            AdminMenuPageAccess.Create( "1", pageA, "", "Orders", "Order list", true, "" );
            AdminMenuPageAccess.Create( "1", pageB, pageA, "Reports", "Sales reports", true, "" );
            AdminMenuAdvancedAccess.Create( "1", pageA, "", pageA, "Orders menu", "", 1, true );
            AdminMenuAdvancedAccess.Create( "1", pageB, pageA, pageB, "Reports menu", "", 2, true );
            // The project has no code that writes the permission pages, so they go in as SQL.
            foreach ( string page in new[] { pageA, pageB } )
            {
                DataAccess.ExecuteNonQuery( "INSERT INTO AdminMenuAdvancedPermission ( MenuPageName ) VALUES ( @Name ); " +
                    "INSERT INTO AdminMenuAdvancedPermissionLocale ( CultureID, MenuPageName, MenuName ) VALUES ( '1', @Name2, @MenuName )",
                    DataAccess.CreateParameterString( page ), DataAccess.CreateParameterString( page ),
                    DataAccess.CreateParameterString( page + " rights" ) );
            }
            // Admin A has both flags on page A and neither on page B; admin B has only the first
            // flag on page B.
            AdminMenuPermissionAccess.Create( adminA, pageA, true, true );
            AdminMenuPermissionAccess.Create( adminA, pageB, false, false );
            AdminMenuPermissionAccess.Create( adminB, pageB, true, false );

            Assert.Equal( new[] { "Orders menu", "Reports menu" }, MenuNames(
                AdminMenuAdvancedAccessCache.Instance.GetAllByAdminID( "1", adminA, "SortOrder", FlagFilter.Ignore ) ) );
            // ShowTrue drops page B for admin A, because both of A's flags on it are false.
            Assert.Equal( new[] { pageA + " rights" }, MenuNames(
                AdminMenuAdvancedPermissionAccess.GetAllByAdminID( "1", adminA, "MenuPageName", FlagFilter.ShowTrue ) ) );
            Assert.Equal( new[] { pageB + " rights" }, MenuNames(
                AdminMenuAdvancedPermissionAccess.GetAllByAdminID( "1", adminB, "MenuPageName", FlagFilter.ShowTrue ) ) );
            Assert.Equal( "Reports", AdminMenuPageAccessCache.Instance.GetAll( "1" ).Select( "MenuPageName = '" + pageB + "'" )[ 0 ][ "BreadcrumbName" ] );
            Assert.Contains( "BreadcrumbName", AdminMenuPageAccess.GetTableSchema().Columns.Cast<DataColumn>().Select( c => c.ColumnName ) );
            Assert.Equal( "Reports menu", AdminMenuAdvancedAccess.GetDetails( "1", pageB ).MenuName );

            AdminMenuPermissionAccess.Update( adminB, pageB, true, true );
            Assert.True( AdminMenuPermissionAccess.GetDetails( adminB, pageB ).ModifyMode );
            Assert.Equal( 2, AdminMenuPermissionAccessCache.Instance.GetAllByAdminID( adminA ).Rows.Count );
            AdminMenuPermissionAccess.Delete( adminA );
            Assert.False( AdminMenuPermissionAccess.IsExistingPermission( adminA, pageA ) );
            // The cached rows stay at 2 after Delete until ClearCache.
            Assert.Equal( 2, AdminMenuPermissionAccessCache.Instance.GetAllByAdminID( adminA ).Rows.Count );
            AdminMenuPermissionAccessCache.ClearCache();
            Assert.Equal( 0, AdminMenuPermissionAccessCache.Instance.GetAllByAdminID( adminA ).Rows.Count );
            Assert.Equal( 1, AdminMenuPermissionAccessCache.Instance.GetAllByAdminID( adminB ).Rows.Count );
        }

        /// <summary>
        /// Reads the MenuName column of every row, keeping row order.
        /// </summary>
        private static string[] MenuNames( DataTable table )
        {
            return table.Rows.Cast<DataRow>().Select( r => ( string ) r[ "MenuName" ] ).ToArray();
        }
    }
}
