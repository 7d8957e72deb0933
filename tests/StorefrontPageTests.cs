using System.Collections.Generic;
using System.Web;
using Facebook;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.ExampleSite;
using Torvalio.WebUI.Facebook;
using Torvalio.WebUI.Widget;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// The example site's storefront pages (016's base pages and controls, 006's server controls,
    /// 012's Facebook master page) through the runner's host. What the pages read is stored before
    /// the site's first request, as the site caches its settings.
    /// </summary>
    public class StorefrontPageTests : IClassFixture<ExampleSite>
    {
        private static bool _prepared;
        private readonly ExampleSite _site;

        public StorefrontPageTests( ExampleSite site )
        {
            _site = site;
            if ( _prepared )
                return;
            Storefront.BeginRequest();
            // The regular store is open (a store test may have made store 1 a closed one).
            Store store = DataAccessContext.StoreRepository.GetOne( Store.RegularStoreID );
            store.IsEnabled = true;
            DataAccessContext.StoreRepository.Save( store );
            if ( DataAccessContext.CultureRepository.GetIDByName( "th-TH" ) == "0" )
            {
                Culture thai = new Culture();
                thai.Name = "th-TH";
                thai.DisplayName = "Thai";
                DataAccessContext.CultureRepository.Save( thai );
            }
            string thaiID = DataAccessContext.CultureRepository.GetIDByName( "th-TH" );
            if ( PageAccess.GetIDByPath( "/Default.aspx" ) == "0" )
                PageAccess.Create( "Default", "/Default.aspx" );
            string pageID = PageAccess.GetIDByPath( "/Default.aspx" );
            SetText( pageID, "1", "Welcome", "Welcome to the shop" );
            SetText( pageID, thaiID, "Welcome", "ยินดีต้อนรับ" );
            SetText( "0", "1", "Footer", "Thank you" );

            // Listed products have a price in the store.
            foreach ( Product product in site.Products )
            {
                product.SetPrice( Store.RegularStoreID, 10m, 0m, 0m, 0m, 0m );
                DataAccessContext.ProductRepository.Save( product );
            }

            AddThisBuilder addThis = new AddThisBuilder();
            Widget widget = new Widget( addThis.Widget.Name, addThis.DefaultCode, "shopuser" );
            widget.Enabled = true;
            widget.SaveConfig( store );
            _prepared = true;
        }

        private static void SetText( string pageID, string cultureID, string keyName, string text )
        {
            LanguageTextAccess.CreateOrUpdate( pageID, cultureID, keyName, cultureID, keyName, text );
        }

        [Fact]
        public void PageRendersThroughItsThemeMasterWithTheTextsOfItsCulture()
        {
            string english = _site.Get( "/Default.aspx" );
            string thai = _site.Get( "/Default.aspx?Culture=th-TH" );

            Assert.Contains( "<div id=\"Front\">", english );
            Assert.Contains( "<meta name=\"description\" content=\"E-Commerce Solution\"/>", english );
            Assert.Contains( "<h1>Welcome to the shop</h1>", english );
            Assert.Contains( "<p>Thank you</p>", english );
            Assert.Contains( "<h1>ยินดีต้อนรับ</h1>", thai );
            // A text the culture lacks comes from the base culture (LanguageKeywordBaseCulture);
            // a token no culture has stays as it is.
            Assert.Contains( "<p>Thank you</p>", thai );
            Assert.Contains( "<h2>[$Categories]</h2>", thai );
        }

        [Fact]
        public void ServerControlsRenderTheirMarkup()
        {
            string page = _site.Get( "/Default.aspx" );

            Assert.Contains( "<div class='ButtonLeft'><div class='ButtonRight'><input type=\"submit\"", page );
            Assert.Contains( "onclick=\"gotoContentTop();\"", page );
            Assert.Contains( "<div class='LinkLeft'><div class='LinkRight'><a href=\"#ProductDetails,?ProductID=1\"", page );
            Assert.Contains( "window.status=&#39;See the product\\&#39;s details&#39;", page );
            // logo.png is 40 by 20 pixels: limited to 20 by 20, its width is set and its height follows.
            Assert.Contains( "src=\"Themes/Default/Images/logo.png\" style=\"width:20px;\"", page );
            Assert.Contains( "src=\"Themes/Default/Images/NoImage.png\"", page );
            Assert.Contains( "type=\"image\" name=\"ctl00$uxPlaceHolder$uxCartButton\" id=\"ctl00_uxPlaceHolder_uxCartButton\" src=\"Themes/Default/Images/cart.png\"", page );
        }

        [Fact]
        public void ListControlsListTheCategoriesAndTheCategorysProducts()
        {
            Category category = _site.Categories[ 1 ];
            string page = _site.Get( "/Default.aspx?CategoryID=" + category.CategoryID );

            foreach ( Category each in _site.Categories )
                Assert.Contains( "<li>" + each.Name + "</li>", page );
            Assert.Contains( "<li>" + _site.Products[ 1 ].Name + " (" + _site.Products[ 1 ].Sku + ")</li>", page );
            Assert.DoesNotContain( "(" + _site.Products[ 0 ].Sku + ")", page );
        }

        [Fact]
        public void EnabledWidgetRendersItsCodeWithItsParameters()
        {
            string page = _site.Get( "/Default.aspx" );

            Assert.Contains( "<div class=\"Widgets\"><a class=\"addthis_button\" href=\"http://www.addthis.com/bookmark.php?v=250&amp;username=shopuser \"", page );
            Assert.Contains( "src=\"http://s7.addthis.com/js/250/addthis_widget.js#username=shopuser \"></script></div>", page );
            Assert.DoesNotContain( "LivePerson", page );
        }

        [Fact]
        public void LicenceChecksSendTheRequestToKeyValidation()
        {
            foreach ( string address in new[] { "/Layout.aspx", "/Mobile/Default.aspx", "/Facebook/Default.aspx" } )
            {
                Answer answer = _site.Host.Process( address );
                Assert.Equal( 302, answer.Status );
                Assert.Equal( "/KeyValidationError.aspx", answer.Location );
            }
        }

        [Fact]
        public void FacebookSignUpReadsTheProfileOfTheSignedInUserOnly()
        {
            Storefront.BeginRequest();
            Storefront.SetConfigs( "FacebookAPIKey", "app", "FacebookAppSecret", "secret", "FacebookLoginEnabled", "True" );
            FacebookRegister register = new FacebookRegister();

            Assert.Same( NullFacebookUser.Instance, register.GetUserInfo( "nobody" ) );

            FacebookOAuthClient.SignIn( "code1", new Dictionary<string, object> {
                { "id", "42" }, { "first_name", "Ann" }, { "last_name", "Lee" }, { "email", "ann@example.com" },
                { "name", "Ann Lee" }, { "location", new Dictionary<string, object> { { "name", "Springfield, Illinois" } } },
                { "work", new List<object> {
                    new Dictionary<string, object> { { "employer", new Dictionary<string, object> { { "name", "Old Co" } } }, { "end_date", "2010" } },
                    new Dictionary<string, object> { { "employer", new Dictionary<string, object> { { "name", "New Co" } } } } } } } );
            FacebookUser user = register.GetUserInfo( "code1" );

            Assert.Equal( new[] { "42", "Ann", "Lee", "ann@example.com", "Springfield", "Illinois", "New Co" },
                new[] { user.UserID, user.FirstName, user.LastName, user.Email, user.City, user.Country, user.Company } );
        }
    }

    /// <summary>
    /// The canonical link of the storefront's master pages (017's PageCannonicalization), which their
    /// licence check keeps from them here, run from a page of the test's own on a site of its own.
    /// </summary>
    public class CanonicalLinkTests : IClassFixture<ExampleSite>
    {
        private readonly ExampleSite _site;

        public CanonicalLinkTests( ExampleSite site )
        {
            _site = site;
        }

        [Fact]
        public void MobileProductPageLinksTheStoreOfItsCategory()
        {
            Storefront.BeginRequest();
            Category root = new Category( Storefront.Culture );
            root.Name = Storefront.Unique( "Root" );
            root = DataAccessContext.CategoryRepository.Save( root );
            Category category = new Category( Storefront.Culture );
            category.Name = Storefront.Unique( "Cat" );
            category.RootID = root.CategoryID;
            category.ParentCategoryID = root.CategoryID;
            category.IsEnabled = true;
            category = DataAccessContext.CategoryRepository.Save( category );
            Store store = new Store();
            store.StoreName = Storefront.Unique( "Store" );
            store.UrlName = Storefront.Unique( "shop" ) + ".example";
            store = DataAccessContext.StoreRepository.Save( store );
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ "RootCategory" ], root.CategoryID, store );
            Storefront.SetConfigs( "CanonicalizationLayout", "True", "CanonicalizationStore", Store.RegularStoreID );
            Product product = Storefront.SaveProduct( Storefront.Unique( "Prod" ), 5, 1, 0, "0" );
            product.CategoryIDs = new List<string> { category.CategoryID };
            DataAccessContext.ProductRepository.Save( product );
            _site.Write( "Canonical.aspx", "<%@ Page Language=\"C#\" %><script runat=\"server\">" +
                "protected void Page_Load( object sender, EventArgs e ) { Torvalio.WebAppLib.WebUtilities.PageCannonicalization( " +
                "Page, Request.QueryString[ \"Url\" ], Torvalio.WebUI.StoreContext.Culture ); }</script>" +
                "<html><head runat=\"server\"><title>Canonical</title></head><body></body></html>" );

            string page = _site.Get( "/Canonical.aspx?Url=" + HttpUtility.UrlEncode( "/Mobile/Product.aspx?ProductID=" + product.ProductID ) );

            Assert.Contains( "href=\"http://" + store.UrlName + "//Mobile/Product.aspx?ProductID=" + product.ProductID + "\"", page );
        }
    }
}
