// Stand-in for the payment application, which is not in this repository: the shop posts each card
// charge to its /Charge.aspx (the PaymentAppUrl setting) as a ChargeRequest and reads back a
// result. This one listens on 127.0.0.1 at a free port, reads each request (the card token, the
// amount and currency, a recurring profile's terms) and answers as a payment service that declines:
// Status Fail with its error and log. Only a test's own call, setting Approves, makes it approve;
// no setting or key does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace PaymentAppStandIn
{
    public sealed class PaymentApp : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener( IPAddress.Loopback, 0 );
        private readonly List<string> _requests = new List<string>();

        /// <summary>
        /// False, as every process starts: every charge is declined. Only tests set it.
        /// </summary>
        public static bool Approves { get; set; }

        public PaymentApp()
        {
            _listener.Start();
            Thread thread = new Thread( Serve );
            thread.IsBackground = true;
            thread.Start();
        }

        public int Port
        {
            get { return ( (IPEndPoint)_listener.LocalEndpoint ).Port; }
        }

        /// <summary>
        /// The request bodies received so far, in order.
        /// </summary>
        public IList<string> Requests
        {
            get
            {
                lock ( _requests )
                    return _requests.ToArray();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Serve()
        {
            while ( true )
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch ( Exception )
                {
                    return;
                }
                using ( client )
                {
                    try
                    {
                        Answer( client.GetStream() );
                    }
                    catch ( Exception )
                    {
                        // A request it can't read ends its connection unanswered.
                    }
                }
            }
        }

        private static string ReadLine( Stream stream )
        {
            StringBuilder line = new StringBuilder();
            int c;
            while ( ( c = stream.ReadByte() ) >= 0 && c != '\n' )
            {
                if ( c != '\r' )
                    line.Append( (char)c );
            }
            return line.ToString();
        }

        private void Answer( NetworkStream stream )
        {
            string[] requestLine = ReadLine( stream ).Split( ' ' );
            int length = 0;
            bool expectContinue = false;
            for ( string header = ReadLine( stream ); header.Length > 0; header = ReadLine( stream ) )
            {
                string[] parts = header.Split( new char[] { ':' }, 2 );
                if ( parts[ 0 ].Trim().Equals( "Content-Length", StringComparison.OrdinalIgnoreCase ) )
                    length = Int32.Parse( parts[ 1 ].Trim() );
                else if ( parts[ 0 ].Trim().Equals( "Expect", StringComparison.OrdinalIgnoreCase ) )
                    expectContinue = true;
            }
            if ( expectContinue )
                Write( stream, "HTTP/1.1 100 Continue\r\n\r\n" );
            byte[] body = new byte[ length ];
            for ( int read = 0; read < length; )
                read += stream.Read( body, read, length - read );

            if ( requestLine.Length < 2 || requestLine[ 0 ] != "POST" ||
                !requestLine[ 1 ].Equals( "/Charge.aspx", StringComparison.OrdinalIgnoreCase ) )
            {
                Write( stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n" );
                return;
            }
            string request = Encoding.UTF8.GetString( body );
            lock ( _requests )
                _requests.Add( request );
            byte[] result = Encoding.UTF8.GetBytes( Charge( request ) );
            Write( stream, "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + result.Length +
                "\r\nConnection: close\r\n\r\n" );
            stream.Write( result, 0, result.Length );
        }

        private static void Write( Stream stream, string text )
        {
            byte[] bytes = Encoding.ASCII.GetBytes( text );
            stream.Write( bytes, 0, bytes.Length );
        }

        private static string Text( XmlDocument xml, string tagName )
        {
            XmlNodeList nodes = xml.GetElementsByTagName( tagName );
            return nodes.Count == 0 ? "" : nodes[ 0 ].InnerText.Trim();
        }

        /// <summary>
        /// A charge needs a card token and a positive amount (a recurring profile's: its regular
        /// total); an approved recurring charge answers the new profile's ID as its ReferenceID.
        /// </summary>
        private string Charge( string request )
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml( request );
            bool recurring = xml.GetElementsByTagName( "RecurringInformation" ).Count > 0;
            decimal amount = Amount( Text( xml, recurring ? "RecurringRegularTotal" : "Amount" ) );
            string charge = Text( xml, "PaymentName" ) + " charge of " + amount.ToString( "0.00", CultureInfo.InvariantCulture ) +
                " " + Text( xml, "CurrencyCode" ) + ( recurring ? " every " + Text( xml, "RecurringInterval" ) + " " +
                Text( xml, "RecurringIntervalUnit" ) : "" );

            if ( Text( xml, "Token" ).Length == 0 )
                return Result( "Error", "", "No card was given.", charge + ": no card", "" );
            if ( amount <= 0 )
                return Result( "Error", "", "The amount must be positive.", charge + ": no amount", "" );
            if ( !Approves )
                return Result( "Fail", "", "The card was declined.", charge + ": declined", "" );
            string id = Guid.NewGuid().ToString( "N" ).Substring( 0, 12 ).ToUpperInvariant();
            return Result( "OK", "T" + id, "", charge + ": approved as T" + id, recurring ? "I-" + id : "" );
        }

        private static decimal Amount( string text )
        {
            decimal amount;
            Decimal.TryParse( text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount );
            return amount;
        }

        private static string Result( string status, string gatewayOrderID, string errorMessage, string paymentLog, string referenceID )
        {
            return "<?xml version=\"1.0\"?><ChargeResponse><Status>" + status + "</Status><GatewayOrderID>" + gatewayOrderID +
                "</GatewayOrderID><ErrorMessage>" + SecurityElement.Escape( errorMessage ) + "</ErrorMessage><PaymentLog>" +
                SecurityElement.Escape( paymentLog ) + "</PaymentLog><ReferenceID>" + referenceID +
                "</ReferenceID><AvsAddrStatus></AvsAddrStatus><AvsZipStatus></AvsZipStatus><CvvStatus></CvvStatus></ChargeResponse>";
        }
    }
}
