using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Torvalio.ExampleSite
{
    /// <summary>
    /// The example site's host: runs each address given on the command line through ASP.NET
    /// in-process (the site is the folder above bin/) and prints its status, any redirect and the
    /// page it answers.
    /// </summary>
    public static class Program
    {
        public static void Main( string[] args )
        {
            // TrimEnd removes the trailing separator so that GetDirectoryName returns the folder
            // above bin. For example, C:\site\bin\ gives C:\site.
            string site = Path.GetDirectoryName( AppDomain.CurrentDomain.BaseDirectory.TrimEnd( Path.DirectorySeparatorChar ) );
            SiteHost host = SiteHost.Create( site );
            foreach ( string address in args )
            {
                Answer answer = host.Process( address );
                Console.WriteLine( "GET " + address + " -> " + answer.Status );
                if ( answer.Location != null )
                    Console.WriteLine( "Location: " + answer.Location );
                // An error page is long; its title tells what went wrong.
                Console.WriteLine( answer.Status == 200 ? answer.Body.Trim() : answer.Title );
            }
        }
    }

    /// <summary>
    /// Serializable lets the answer be copied by value out of the site's application domain to the
    /// caller.
    /// </summary>
    [Serializable]
    public class Answer
    {
        public int Status;
        public string Location;
        public string Body;

        public string Title
        {
            get
            {
                int start = Body.IndexOf( "<title>" ), end = Body.IndexOf( "</title>" );
                // The 7 is the length of "<title>". A page that lacks either tag, or has them out
                // of order, gives an empty title.
                return ( start < 0 || end < start ) ? "" : Body.Substring( start + 7, end - start - 7 ).Trim();
            }
        }
    }

    /// <summary>
    /// Lives in the site's ASP.NET application domain and answers one request at a time.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public static SiteHost Create( string physicalPath )
        {
            // The host is created inside a new ASP.NET application domain. The caller holds only a
            // proxy to it.
            return ( SiteHost )ApplicationHost.CreateApplicationHost( typeof( SiteHost ), "/", physicalPath );
        }

        public Answer Process( string address )
        {
            // For "/a/b.aspx?x=1", page is "a/b.aspx" and the query is "x=1". An address without
            // '?' gets an empty query.
            int query = address.IndexOf( '?' );
            string page = ( query < 0 ? address : address.Substring( 0, query ) ).TrimStart( '/' );
            StringWriter body = new StringWriter();
            Request request = new Request( page, query < 0 ? "" : address.Substring( query + 1 ), body );
            HttpRuntime.ProcessRequest( request );
            // ProcessRequest may return before the page has finished. EndOfRequest sets Done, so
            // the body is read only once complete.
            request.Done.WaitOne();
            request.Answer.Body = body.ToString();
            return request.Answer;
        }

        public override object InitializeLifetimeService()
        {
            // Null gives the proxy an unlimited lease, so it does not expire during a long run.
            return null;
        }

        private class Request : SimpleWorkerRequest
        {
            public readonly ManualResetEvent Done = new ManualResetEvent( false );
            public readonly Answer Answer = new Answer();

            public Request( string page, string query, TextWriter output ) : base( page, query, output )
            {
            }

            public override void SendStatus( int statusCode, string statusDescription )
            {
                Answer.Status = statusCode;
                base.SendStatus( statusCode, statusDescription );
            }

            public override void SendKnownResponseHeader( int index, string value )
            {
                // Only the Location header is kept. Every header is still passed on to the base
                // class.
                if ( index == HeaderLocation )
                    Answer.Location = value;
                base.SendKnownResponseHeader( index, value );
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                // Signalled after the base call so that all output has been written before Process
                // reads the body.
                Done.Set();
            }
        }
    }
}
