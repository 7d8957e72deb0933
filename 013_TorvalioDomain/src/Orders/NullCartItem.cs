/*
 * A placeholder cart item with one shared instance that reports IsNull as true. It keeps
 * CartItem's field defaults, so its product is unset.
 */
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Orders
{
    public class NullCartItem : CartItem
    {
        private static CartItem _instance = new NullCartItem();

        public static CartItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
