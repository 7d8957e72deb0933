using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Products;
using Torvalio.ExampleSite;
using Torvalio.UrlModuleLib.Configuration;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// The example site (a copy on the test database) run through its runner's ASP.NET host, with two
    /// categories, products and contents saved for it.
    /// </summary>
    public class ExampleSite : IDisposable
    {
        private readonly string _site = Path.Combine( Path.GetTempPath(), "example-site-" + Guid.NewGuid().ToString( "N" ) );
        public readonly SiteHost Host;
        public readonly List<Category> Categories = new List<Category>();
        public readonly List<Product> Products = new List<Product>();
        public readonly List<Content> Contents = new List<Content>();

        public ExampleSite()
        {
            new TorvalioCartWebServices();
            Culture culture = DataAccessContext.CultureRepository.GetOne( "1" );
            for ( int i = 0; i < 2; i++ )
            {
                string name = "site" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 );
                Category category = new Category( culture );
                category.Name = name;
                category.UrlName = name;
                category.IsEnabled = true;
                Categories.Add( DataAccessContext.CategoryRepository.Save( category ) );

                Product product = new Product( culture );
                product.Name = name;
                product.UrlName = name;
                product.Sku = name;
                product.IsEnabled = true;
                product.CategoryIDs = new List<string> { Categories[ i ].CategoryID };
                product.SetStockWithNoOption( 5 );
                Products.Add( DataAccessContext.ProductRepository.Save( product ) );

                Content content = new Content( culture );
                content.ContentName = name;
                content.Title = name;
                content.UrlName = name;
                content.IsEnabled = true;
                Contents.Add( DataAccessContext.ContentRepository.Save( content ) );
            }

            string source = Path.GetFullPath( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "../../../../example-site" ) );
            foreach ( string file in Directory.GetFiles( source, "*", SearchOption.AllDirectories ) )
            {
                string relative = file.Substring( source.Length + 1 );
                if ( relative.StartsWith( "runner" ) )
                    continue;
                Directory.CreateDirectory( Path.GetDirectoryName( Path.Combine( _site, relative ) ) );
                File.Copy( file, Path.Combine( _site, relative ) );
            }
            XmlDocument config = new XmlDocument();
            config.Load( Path.Combine( _site, "web.config" ) );
            ( ( XmlElement )config.SelectSingleNode( "//connectionStrings/add[@name='StoreConnection']" ) ).SetAttribute(
                "connectionString", ConfigurationManager.ConnectionStrings[ "StoreConnection" ].ConnectionString );
            config.Save( Path.Combine( _site, "web.config" ) );
            Host = SiteHost.Create( _site );
        }

        public string Get( string address )
        {
            Answer answer = Host.Process( address );
            Assert.True( answer.Status == 200, address + " -> " + answer.Status + " " + answer.Title + " " + answer.Location );
            return answer.Body;
        }

        /// <summary>
        /// Adds a page of the test's own to the site.
        /// </summary>
        public void Write( string name, string text )
        {
            File.WriteAllText( Path.Combine( _site, name ), text );
        }

        public void Dispose()
        {
            Directory.Delete( _site, true );
        }
    }

    public class ExampleSiteTests : IClassFixture<ExampleSite>
    {
        private readonly ExampleSite _site;

        public ExampleSiteTests( ExampleSite site )
        {
            _site = site;
        }

        [Fact]
        public void FriendlyAddressesGoToTheirPagesWithTheirIDs()
        {
            foreach ( Category category in _site.Categories )
            {
                string page = _site.Get( "/Category/" + category.CategoryID + "/" + category.UrlName + ".aspx?Sort=Name" );
                Assert.Contains( "Page: /Catalog.aspx?CategoryID=" + category.CategoryID + "&Sort=Name<", page );
                Assert.Contains( "<h1>Category: " + category.Name + "</h1>", page );
            }
            foreach ( Product product in _site.Products )
            {
                string page = _site.Get( "/Product/" + product.ProductID + "/" + product.UrlName + ".aspx" );
                Assert.Contains( "Page: /Product.aspx?ProductID=" + product.ProductID + "<", page );
                Assert.Contains( "<h1>Product: " + product.Name + "</h1>", page );
            }
            foreach ( Content content in _site.Contents )
            {
                string page = _site.Get( "/content/" + content.ContentID + "/" + content.UrlName + ".aspx" );
                Assert.Contains( "Page: /Content.aspx?ContentID=" + content.ContentID + "<", page );
                Assert.Contains( "<h1>Content: " + content.Title + "</h1>", page );
            }
        }

        [Fact]
        public void MobileAddressGoesToTheMobilePage()
        {
            Category category = _site.Categories[ 1 ];
            string page = _site.Get( "/Mobile/Category/" + category.CategoryID + "/" + category.UrlName + ".aspx" );

            Assert.Contains( "Page: /Mobile/Catalog.aspx?CategoryID=" + category.CategoryID + "<", page );
            Assert.Contains( "<h1>Mobile category: " + category.Name + "</h1>", page );
        }

        [Fact]
        public void UrlManagerBuildsTheFriendlyAddressesBack()
        {
            Category category = _site.Categories[ 0 ];
            Product product = _site.Products[ 1 ];
            Content content = _site.Contents[ 0 ];

            Assert.Contains( "Link: /Category/" + category.CategoryID + "/" + category.UrlName + ".aspx<",
                _site.Get( "/Catalog.aspx?CategoryID=" + category.CategoryID ) );
            Assert.Contains( "Link: /Product/" + product.ProductID + "/" + product.UrlName + ".aspx<",
                _site.Get( "/Product.aspx?ProductID=" + product.ProductID ) );
            Assert.Contains( "Link: /Content/" + content.ContentID + "/" + content.UrlName + ".aspx<",
                _site.Get( "/Content.aspx?ContentID=" + content.ContentID ) );
            Assert.Contains( "Link: /Mobile/Product/" + product.ProductID + "/" + product.UrlName + ".aspx<",
                _site.Get( "/Mobile/Product.aspx?ProductID=" + product.ProductID ) );
        }

        private class AgentRequest : SimpleWorkerRequest
        {
            private readonly string _agent;

            public AgentRequest( string agent ) : base( "Default.aspx", "", TextWriter.Null )
            {
                _agent = agent;
            }

            public override string GetKnownRequestHeader( int index )
            {
                return index == HeaderUserAgent ? _agent : base.GetKnownRequestHeader( index );
            }
        }

        [Fact]
        public void MobileDevicesAreToldFromDesktopBrowsers()
        {
            using ( new TestSite() )
            {
                Func<string, bool> isMobile = agent => UrlManager.IsMobileDevice( new HttpContext( new AgentRequest( agent ) ).Request );

                Assert.False( isMobile( "Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36" ) );
                Assert.True( isMobile( "Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) Mobile/15E148" ) );
            }
        }

        [Fact]
        public void UrlConfigurationSectionIsReadIntoItsRules()
        {
            XmlDocument section = new XmlDocument();
            section.LoadXml( "<UrlConfiguration><IncomingRules><UrlRule><LookFor>~/Category/x.aspx</LookFor>" +
                "<SendTo>~/Catalog.aspx?CategoryID=1</SendTo></UrlRule></IncomingRules>" +
                "<OutgoingRules><CategoryRule>~/Category/{0}/{1}.aspx</CategoryRule></OutgoingRules></UrlConfiguration>" );

            UrlConfiguration config = ( UrlConfiguration )new UrlConfigSerializerSectionHandler().Create( null, null, section.DocumentElement );

            Assert.Equal( "~/Catalog.aspx?CategoryID=1", config.IncomingRules.Single().SendTo );
            Assert.Equal( "~/Category/{0}/{1}.aspx", config.OutgoingRules.CategoryRule );
        }

        [Fact]
        public void AddressNoRuleMatchesIsLeftAsItIs()
        {
            Content content = _site.Contents[ 1 ];

            Assert.Contains( "Page: /Content.aspx?ContentID=" + content.ContentID + "&Sort=Name<",
                _site.Get( "/Content.aspx?ContentID=" + content.ContentID + "&Sort=Name" ) );
            // The content rule has no mobile form, and a category address needs its ID.
            Assert.Equal( 404, _site.Host.Process( "/Mobile/Content/" + content.ContentID + "/" + content.UrlName + ".aspx" ).Status );
            Assert.Equal( 404, _site.Host.Process( "/Category/" + content.UrlName + ".aspx" ).Status );
        }
    }
}
