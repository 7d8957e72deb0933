using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using Torvalio.WebServices;

namespace Torvalio.Host
{
    /// <summary>
    /// Starts the back-office service: TorvalioCartWebServices over basicHttpBinding on
    /// 127.0.0.1, one endpoint per service contract, at the port of the ServicePort setting.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Uri baseAddress = new Uri( "http://127.0.0.1:" + ConfigurationManager.AppSettings[ "ServicePort" ] +
                "/TorvalioCartWebServices/" );

            using ( ServiceHost host = new ServiceHost( typeof( TorvalioCartWebServices ), baseAddress ) )
            {
                foreach ( Type contract in typeof( TorvalioCartWebServices ).GetInterfaces() )
                {
                    if ( contract.IsDefined( typeof( ServiceContractAttribute ), false ) )
                        host.AddServiceEndpoint( contract, new BasicHttpBinding(), contract.Name );
                }
                host.Open();
                Console.WriteLine( "TorvalioCartWebServices listening at " + baseAddress );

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
