using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Xml.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Products;
using Torvalio.Shared.Domain;
using Torvalio.Shared.Domain.Logging;
using Torvalio.Shared.SystemServices;
using Torvalio.WebAppLib;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// The file jobs run inside a page request of a site in a folder of its own (TestSite), as ASP.NET runs
    /// them: HttpContext.Current is set for the test and cleared after it.
    /// </summary>
    public class SiteUtilitiesTests : IDisposable
    {
        private readonly TestSite _site = new TestSite();

        public SiteUtilitiesTests()
        {
            // Only the constructor's effects are needed; the instance is discarded.
            new TorvalioCartWebServices();
        }

        public void Dispose()
        {
            _site.Dispose();
        }

        private string SitePath( params string[] parts )
        {
            return _site.PathOf( parts );
        }

        private string LogName( DateTime date )
        {
            // The quoted parts are literals, so 5 March 2024 gives
            // App_Data/Logs/log_2024-03-05.txt.
            return SitePath( "App_Data", "Logs", date.ToString( "'log_'yyyy-MM-dd'.txt'" ) );
        }

        [Fact]
        public void ExceptionsAreAppendedToTheDaysLog()
        {
            DateTime day = new DateTime( 2024, 3, 5, 10, 0, 0 );
            // Both saves for the same day go into one file, the second appended.
            new Torvalio.Shared.Domain.Logging.ExceptionLog( new InvalidOperationException( "First fault" ), new FileManager(), day ).Save();
            // For an HttpUnhandledException the inner exception's message is logged, not the
            // wrapper's.
            new Torvalio.Shared.Domain.Logging.ExceptionLog(
                new HttpUnhandledException( "Wrapper", new ArgumentException( "Second fault" ) ), new FileManager(), day ).Save();

            string log = File.ReadAllText( LogName( day ) );
            Assert.Contains( "Message: First fault", log );
            Assert.Contains( "Message: Second fault", log );
            Assert.DoesNotContain( "Message: Wrapper", log );
            // The page location comes from the request that TestSite sets up.
            Assert.Contains( "Page location: /default.aspx", log );

            // This other ExceptionLog writes to the single App_Data/log.txt, not to the dated
            // files.
            new Torvalio.WebAppLib.ExceptionLog( new InvalidOperationException( "Web fault" ) ).Save();
            Assert.Contains( "Message: Web fault", File.ReadAllText( SitePath( "App_Data", "log.txt" ) ) );
        }

        [Fact]
        public void ExpiredLogsArePurgedAndNewErrorsLogged()
        {
            // These two files pin the purge cut-off: a log ten days old is removed and one nine
            // days old is kept.
            string expired = LogName( DateTime.Today.AddDays( -10 ) );
            string recent = LogName( DateTime.Today.AddDays( -9 ) );
            File.WriteAllText( expired, "old" );
            File.WriteAllText( recent, "new" );
            // The install must be marked complete. The configuration cache is cleared so this file
            // is read, and the purge time is reset so the purge runs in this test.
            File.WriteAllText( SitePath( "App_Data", "ApplicationSettings.config" ),
                "<Settings><InstallCompleted>True</InstallCompleted></Settings>" );
            DataAccessContext.ClearConfigurationCache();
            ExceptionLogPurger.ResetLastPurgeTime();

            // Both error paths write to today's dated log and trigger the purge.
            SaveLogFile.SaveLog( new InvalidOperationException( "Saved fault" ) );
            WebUtilities.LogError( new InvalidOperationException( "Logged fault" ) );

            Assert.False( File.Exists( expired ) );
            Assert.True( File.Exists( recent ) );
            string today = File.ReadAllText( LogName( DateTime.Today ) );
            Assert.Contains( "Message: Saved fault", today );
            Assert.Contains( "Message: Logged fault", today );
        }

        [Fact]
        public void AQueryVariableIsAddedToAnAddressWithoutAQuery()
        {
            // With no query yet, the variable is joined on with "?".
            Assert.Equal( "Catalog.aspx?Page=2", WebUtilities.UrlAddQueryVariable( "Catalog.aspx", "Page", "2" ) );
        }

        [Fact]
        public void EmailTemplateIsReadFromItsFiles()
        {
            Directory.CreateDirectory( SitePath( "ContentTemplates" ) );
            File.WriteAllText( SitePath( "ContentTemplates", "OrderSubject.txt" ), "Your order [OrderID]" );
            File.WriteAllText( SitePath( "ContentTemplates", "OrderBody.txt" ), "Thank you for order [OrderID]." );

            EmailTemplate template = EmailTemplate.LoadTemplate( new FileManager(), "OrderSubject.txt", "OrderBody.txt" );
            Assert.True( template.IsValid );
            Assert.Equal( "Your order [OrderID]", template.Subject );
            Assert.Equal( "Thank you for order [OrderID].", template.Body );

            // A missing body file makes the template invalid, but the subject is still read and
            // the body is left empty.
            EmailTemplate missing = EmailTemplate.LoadTemplate( new FileManager(), "OrderSubject.txt", "NoSuchBody.txt" );
            Assert.False( missing.IsValid );
            Assert.Equal( "Your order [OrderID]", missing.Subject );
            Assert.Equal( "", missing.Body );
        }

        [Fact]
        public void SitemapListsEnabledCategoriesProductsAndContentPages()
        {
            Culture culture = DataAccessContext.CultureRepository.GetOne( "1" );
            List<Category> categories = new List<Category>();
            List<Product> products = new List<Product>();
            // Each pass adds one category and one product, enabled first, then disabled. Only the
            // enabled ones may appear in the sitemap.
            foreach ( bool enabled in new[] { true, false } )
            {
                Category category = new Category( culture );
                category.UrlName = enabled ? "shoes" : "hidden-category";
                category.IsEnabled = enabled;
                categories.Add( category );
                Product product = new Product( culture );
                product.UrlName = enabled ? "red-shoe" : "hidden-product";
                product.IsEnabled = enabled;
                products.Add( product );
            }
            Content content = new Content( culture );
            content.UrlName = "about-us";
            content.IsShowInSiteMap = true;

            GoogleXmlSitemaps sitemap = new GoogleXmlSitemaps();
            sitemap.StorefrontUrl = "http://127.0.0.1/shop/";
            sitemap.Changefreq = "daily";
            sitemap.Priority = "0.5";
            sitemap.AddCategories( categories );
            sitemap.AddProducts( products );
            sitemap.AddContentPages( new List<Content> { content } );
            string file = SitePath( "sitemap.xml" );
            string error;
            Assert.True( sitemap.GenerateSitemap( GoogleXmlSitemaps.CreateXmlWriter( file ), out error ) );

            XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
            XElement[] urls = XDocument.Load( file ).Root.Elements( ns + "url" ).ToArray();
            // Entries come in the order the categories, products and content pages were added.
            Assert.Equal( new[] { "http://127.0.0.1/shop/shoes-list.aspx", "http://127.0.0.1/shop/red-shoe-details.aspx",
                "http://127.0.0.1/shop/about-us-content.aspx" }, urls.Select( u => ( string ) u.Element( ns + "loc" ) ) );
            Assert.All( urls, u => Assert.Equal( "daily", ( string ) u.Element( ns + "changefreq" ) ) );
        }

        [Fact]
        public async Task HttpServicePostsToAListenerAndReadsItsAnswer()
        {
            // Port 0 gives a free port, and stopping the probe lets HttpListener take it.
            TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            int port = ( ( IPEndPoint ) probe.LocalEndpoint ).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
            listener.Start();
            try
            {
                // GetContext blocks until the request from PostData arrives, so the listening side
                // runs on a pool thread.
                Task<string> answer = Task.Run( () =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader( context.Request.InputStream ).ReadToEnd();
                    // The reply echoes the method, the content type and the body, so the test sees
                    // what PostData sent.
                    byte[] reply = Encoding.UTF8.GetBytes( context.Request.HttpMethod + " " + context.Request.ContentType + " " + body );
                    context.Response.OutputStream.Write( reply, 0, reply.Length );
                    context.Response.Close();
                    return body;
                } );

                // The "ë" checks that non-ASCII text arrives intact; StreamReader decodes the body
                // as UTF-8 by default.
                string result = new HttpService().PostData( "http://127.0.0.1:" + port + "/notify", "a=1&b=Zo\u00eb" );

                Assert.Equal( "POST application/x-www-form-urlencoded a=1&b=Zo\u00eb", result );
                Assert.Equal( "a=1&b=Zo\u00eb", await answer );
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                listener.Close();
            }
        }

        [Fact]
        public void SystemMembershipFindsAndChecksAUser()
        {
            string name = "member" + Guid.NewGuid().ToString( "N" ).Substring( 0, 6 );
            Membership.CreateUser( name, "secret!1", name + "@example.com" );

            Assert.True( new SystemMembership().GetUser( name ).VerifyPassword( "secret!1" ) );
            Assert.False( new SystemMembership().GetUser( name ).VerifyPassword( "wrong!11" ) );
        }
    }
}
