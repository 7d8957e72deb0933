using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using Torvalio.QuickBooks;
using Torvalio.WebServices;

namespace Torvalio.Host
{
    /// <summary>
    /// Starts the back-office service: TorvalioCartWebServices over basicHttpBinding on
    /// 127.0.0.1, one endpoint per service contract, at the port of the ServicePort setting;
    /// beside it, on the same port, the QuickBooks Web Connector service QBWCServices.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Uri baseAddress = new Uri( "http://127.0.0.1:" + ConfigurationManager.AppSettings[ "ServicePort" ] +
                "/TorvalioCartWebServices/" );

            Uri qbwcAddress = new Uri( "http://127.0.0.1:" + ConfigurationManager.AppSettings[ "ServicePort" ] +
                "/QBWCServices" );

            // The back-office service sets the data layer up as it is made; QBWCServices rests on it.
            new TorvalioCartWebServices();

            using ( ServiceHost host = new ServiceHost( typeof( TorvalioCartWebServices ), baseAddress ) )
            using ( ServiceHost qbwcHost = new ServiceHost( typeof( QBWCServices ), qbwcAddress ) )
            {
                foreach ( Type contract in typeof( TorvalioCartWebServices ).GetInterfaces() )
                {
                    if ( contract.IsDefined( typeof( ServiceContractAttribute ), false ) )
                        host.AddServiceEndpoint( contract, new BasicHttpBinding(), contract.Name );
                }
                host.Open();
                Console.WriteLine( "TorvalioCartWebServices listening at " + baseAddress );
                qbwcHost.AddServiceEndpoint( typeof( QBWCServices ), new BasicHttpBinding(), "" );
                qbwcHost.Open();
                Console.WriteLine( "QBWCServices listening at " + qbwcAddress );

                ManualResetEvent stop = new ManualResetEvent( false );
                Console.CancelKeyPress += delegate( object sender, ConsoleCancelEventArgs e )
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
        }
    }
}
