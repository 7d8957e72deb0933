/*
 * A placeholder wish list with a single shared instance and a private constructor. IsNull is true,
 * and all other values are WishList's defaults.
 */
namespace Torvalio.Domain.Orders
{
    public class NullWishList : WishList
    {
        private static WishList _instance = new NullWishList();

        private NullWishList()
        {
        }

        public static WishList Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
