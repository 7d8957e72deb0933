/*
 * Null-object Manufacturer behind Manufacturer.Null. The private constructor allows only the one
 * static instance, which uses Culture.Null and reports IsNull as true.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    public class NullManufacturer : Manufacturer
    {
        // Singleton
        private NullManufacturer() : base( Culture.Null ) { }

        //  Singleton pattern
        private static Manufacturer _instance = new NullManufacturer();

        public static Manufacturer Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
