/*
 * Null-object ProductKit returned by ProductKit.Null. It is one shared instance, built with
 * Culture.Null, and its IsNull override returns true.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    public class NullProductKit : ProductKit
    {
        // Singleton
        private NullProductKit() : base( Culture.Null ) { }

        //  Singleton pattern
        private static ProductKit _instance = new NullProductKit();

        public static ProductKit Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
