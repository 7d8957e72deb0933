/*
 * Null-object ProductKitItem returned by ProductKitItem.Null. It calls the base's parameterless
 * constructor, holds one shared instance, and its IsNull returns true.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    public class NullProductKitItem : ProductKitItem
    {
        // Singleton
        private NullProductKitItem() { }

        //  Singleton pattern
        private static ProductKitItem _instance = new NullProductKitItem();

        public static ProductKitItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
