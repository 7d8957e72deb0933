/*
 * Null-object SpecificationGroup behind SpecificationGroup.Null. It is one private instance built
 * with Culture.Null, and its IsNull returns true.
 */
namespace Torvalio.Domain.Products
{
    public class NullSpecificationGroup : SpecificationGroup
    {
        // Singleton
        private NullSpecificationGroup() : base( Culture.Null ) { }

        //  Singleton pattern
        private static SpecificationGroup _instance = new NullSpecificationGroup();

        public static SpecificationGroup Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
