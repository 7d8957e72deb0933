/*
 * Null-object SpecificationItemValue behind SpecificationItemValue.Null. Its constructor is
 * private, so the single static instance with Culture.Null, whose IsNull returns true, is the only
 * one.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    public class NullSpecificationItemValue : SpecificationItemValue
    {
        // Singleton
        private NullSpecificationItemValue() : base( Culture.Null ) { }

        //  Singleton pattern
        private static SpecificationItemValue _instance = new NullSpecificationItemValue();

        public static SpecificationItemValue Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
