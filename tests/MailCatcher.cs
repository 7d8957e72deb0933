using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torvalio.Tests
{
    /// <summary>
    /// An SMTP listener on 127.0.0.1 (a free port) that keeps every message it is given, for the
    /// tests to read the mail the shop sends.
    /// </summary>
    public sealed class MailCatcher : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; the Port property reads the chosen one back
        /// after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener( IPAddress.Loopback, 0 );
        private readonly List<string> _messages = new List<string>();

        public MailCatcher()
        {
            _listener.Start();
            // A background thread, so a listener still waiting in AcceptTcpClient does not keep
            // the test process alive. Clients are served one at a time.
            Thread thread = new Thread( Serve );
            thread.IsBackground = true;
            thread.Start();
        }

        public int Port
        {
            get { return ( (IPEndPoint)_listener.LocalEndpoint ).Port; }
        }

        /// <summary>
        /// The messages received so far, in order.
        /// </summary>
        public IList<Mail> Messages
        {
            get
            {
                // Serve's thread adds under the same lock. ConvertAll builds a new list, so
                // callers get a snapshot that later mail does not change.
                lock ( _messages )
                    return _messages.ConvertAll( raw => new Mail( raw ) );
            }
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
                    // Stopping the listener in Dispose makes AcceptTcpClient throw, and that is
                    // what ends this thread.
                    return;
                }
                using ( client )
                    Converse( client.GetStream() );
            }
        }

        private void Converse( Stream stream )
        {
            StreamReader reader = new StreamReader( stream, Encoding.ASCII );
            StreamWriter writer = new StreamWriter( stream, Encoding.ASCII );
            // SMTP replies end in CRLF. AutoFlush sends each reply before the next command is
            // read; without it the client would wait on a buffered reply.
            writer.NewLine = "\r\n";
            writer.AutoFlush = true;
            writer.WriteLine( "220 localhost" );
            string line;
            while ( ( line = reader.ReadLine() ) != null )
            {
                string command = line.ToUpperInvariant();
                if ( command.StartsWith( "DATA" ) )
                {
                    writer.WriteLine( "354 end with <CRLF>.<CRLF>" );
                    StringBuilder message = new StringBuilder();
                    // A lone "." ends the message. A sender doubles a leading dot, so one is
                    // removed here. Lines are rejoined with CRLF, so the kept text ends in CRLF.
                    while ( ( line = reader.ReadLine() ) != null && line != "." )
                        message.Append( line.StartsWith( ".." ) ? line.Substring( 1 ) : line ).Append( "\r\n" );
                    lock ( _messages )
                        _messages.Add( message.ToString() );
                }
                else if ( command.StartsWith( "QUIT" ) )
                {
                    writer.WriteLine( "221 bye" );
                    return;
                }
                // This reply also acknowledges a finished DATA. Every other command gets 250 too,
                // so HELO, MAIL and RCPT always succeed.
                writer.WriteLine( "250 ok" );
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    /// <summary>
    /// One received message: its recipient, subject and body (base64 bodies decoded).
    /// </summary>
    public sealed class Mail
    {
        public readonly string To;
        public readonly string Subject;
        public readonly string Body;

        public Mail( string raw )
        {
            // The headers end at the first blank line. With no blank line, split is -1 and
            // Substring throws.
            int split = raw.IndexOf( "\r\n\r\n" );
            string headers = raw.Substring( 0, split );
            string body = raw.Substring( split + 4 );
            To = Header( headers, "To" );
            Subject = Header( headers, "Subject" );
            // The match is exact and case-sensitive. A base64 body arrives in CRLF-wrapped lines,
            // which are joined before decoding as UTF-8.
            Body = Header( headers, "Content-Transfer-Encoding" ) == "base64"
                ? Encoding.UTF8.GetString( Convert.FromBase64String( body.Replace( "\r\n", "" ) ) )
                : body;
        }

        private static string Header( string headers, string name )
        {
            // The first matching line wins. Continued header lines are not joined, and a missing
            // header gives "".
            foreach ( string line in headers.Split( new[] { "\r\n" }, StringSplitOptions.None ) )
            {
                // The ": " suffix stops "To" from matching a longer name such as "Topic".
                if ( line.StartsWith( name + ": ", StringComparison.OrdinalIgnoreCase ) )
                    return line.Substring( name.Length + 2 );
            }
            return "";
        }
    }
}
