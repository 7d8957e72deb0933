/*
 * Null-object ProductKitGroup behind ProductKitGroup.Null. The static field is declared after
 * Instance, but static initialization still runs before the first access.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    public class NullProductKitGroup : ProductKitGroup
    {
        public static ProductKitGroup Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
        // Singleton
        private NullProductKitGroup() : base( Culture.Null ) { }

        //  Singleton pattern
        private static ProductKitGroup _instance = new NullProductKitGroup();
    }
}
