/*
 * Null-object SpecificationItem returned by SpecificationItem.Null. The private constructor with
 * Culture.Null yields one shared instance whose IsNull is true.
 */
namespace Torvalio.Domain.Products
{
    public class NullSpecificationItem : SpecificationItem
    {
        // Singleton
        private NullSpecificationItem() : base( Culture.Null ) { }

        //  Singleton pattern
        private static SpecificationItem _instance = new NullSpecificationItem();

        public static SpecificationItem Instance
        {
            get { return _instance; }
        }


        public override bool IsNull
        {
            get { return true; }
        }
    }
}
