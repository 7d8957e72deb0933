using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace Torvalio.Tests
{
    /// <summary>
    /// A site in a folder of its own with a page request in it, as ASP.NET runs the file jobs:
    /// the application's path points at the folder and HttpContext.Current is set until Dispose.
    /// </summary>
    public sealed class TestSite : IDisposable
    {
        public readonly string Folder = Path.Combine( Path.GetTempPath(), "torvalio-site-" + Guid.NewGuid().ToString( "N" ) );

        public TestSite()
        {
            Directory.CreateDirectory( Path.Combine( Folder, "App_Data", "Logs" ) );
            AppDomain.CurrentDomain.SetData( ".appVPath", "/" );
            AppDomain.CurrentDomain.SetData( ".appPath", Folder + "/" );
            HttpContext.Current = new HttpContext( new SimpleWorkerRequest( "default.aspx", "", TextWriter.Null ) );
        }

        public string PathOf( params string[] parts )
        {
            return Path.Combine( new[] { Folder }.Concat( parts ).ToArray() );
        }

        /// <summary>
        /// Writes the lines as a file in the default code page, as a spreadsheet saves CSV, and
        /// returns its application-relative path.
        /// </summary>
        public string Write( string name, params string[] lines )
        {
            File.WriteAllText( PathOf( name ), String.Join( "\r\n", lines ) + "\r\n", Encoding.Default );
            return "~/" + name;
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Directory.Delete( Folder, true );
        }
    }
}
