namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// A cart line for a product kit: the kit product with the items chosen for its groups.
    /// </summary>
    public class CartItemProductKit : CartItem, ICartItem
    {
        private ProductKitItemValueCollection _productKits;

        public CartItemProductKit( string cartID, Products.Product product, OptionItemValueCollection options,
            ProductKitItemValueCollection productKits, int quantity, decimal customUnitPrice )
            : base( cartID, product, quantity, options, customUnitPrice )
        {
            _productKits = productKits;
        }

        public CartItemProductKit( string cartID, Products.Product product, OptionItemValueCollection options,
            ProductKitItemValueCollection productKits, int quantity )
            : this( cartID, product, options, productKits, quantity, 0 )
        {
        }

        /// <summary>
        /// "new" hides the CartItem member. Code holding a CartItem reference sees the base value,
        /// while this type, and ICartItem if it declares the member, sees true.
        /// </summary>
        public new bool IsProductKit
        {
            get { return true; }
        }

        public new ProductKitItemValueCollection ProductKits
        {
            get { return _productKits; }
        }
    }
}
