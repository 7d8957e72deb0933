using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Torvalio.WebServices;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Info;
using Torvalio.WebServices.Security;
using Xunit;

namespace Torvalio.Tests
{
    public class ServiceHostTests
    {
        /// <summary>
        /// Port 0 makes the OS pick an unused loopback port; the listener is stopped at once so the
        /// service host can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GetInfoAndLoginAnswerOverSoap()
        {
            // The instance is discarded; only its constructor's effects are wanted before the host
            // starts.
            new TorvalioCartWebServices();
            Uri baseAddress = new Uri( "http://127.0.0.1:" + FreePort() + "/TorvalioCartWebServices/" );
            // Results leave the worker thread through these captured locals and are asserted only
            // after Join. An exception is kept in error rather than left to escape on that thread.
            InfoMessage refused = null;
            InfoMessage answered = null;
            string loginTicket = null;
            Exception error = null;

            // Mono's ServiceHost.Open leaves a System.Transactions scope on its thread, which
            // breaks later database connections there, so the host lives on a thread of its own.
            Thread thread = new Thread( delegate()
            {
                try
                {
                    using ( ServiceHost host = new ServiceHost( typeof( TorvalioCartWebServices ), baseAddress ) )
                    {
                        host.AddServiceEndpoint( typeof( IInfoService ), new BasicHttpBinding(), "IInfoService" );
                        host.AddServiceEndpoint( typeof( ISecurityService ), new BasicHttpBinding(), "ISecurityService" );
                        host.Open();

                        IInfoService info = new ChannelFactory<IInfoService>( new BasicHttpBinding(),
                            new EndpointAddress( baseAddress + "IInfoService" ) ).CreateChannel();
                        ISecurityService security = new ChannelFactory<ISecurityService>( new BasicHttpBinding(),
                            new EndpointAddress( baseAddress + "ISecurityService" ) ).CreateChannel();

                        // An empty ticket is answered with an error message, not a fault.
                        refused = info.GetInfo( new RequestMessage { Ticket = "" } );
                        answered = info.GetInfo( new RequestMessage { Ticket = WcfSessionPool.CreateSession() } );
                        loginTicket = security.Login( "admin", "admin" );
                    }
                }
                catch ( Exception ex )
                {
                    error = ex;
                }
            } );
            thread.Start();
            thread.Join();

            Assert.Null( error );
            Assert.Equal( "Authentication is failed.", refused.ErrorMessage );
            Assert.Equal( "", answered.ErrorMessage );
            Assert.Equal( "TorvalioCart Community Ver. 6.1.0", answered.Information.FullDetailVersion );
            // These credentials are expected to yield an empty ticket.
            Assert.Equal( "", loginTicket );
        }
    }
}
