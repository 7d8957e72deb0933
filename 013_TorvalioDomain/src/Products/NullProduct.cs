/*
 * Gives one shared Product placeholder, created once in a static field with Culture.Null, that
 * callers can detect through IsNull returning true.
 */
namespace Torvalio.Domain.Products
{
    public class NullProduct : Product
    {
        private NullProduct()
            : base( Culture.Null )
        {

        }

        public static Product Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private static readonly Product _instance = new NullProduct();
    }
}
