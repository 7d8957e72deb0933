/*
 * Stores the IDs that tie a wish list to a customer and to a cart, with "0" as the default for
 * both IDs. The Cart property loads the cart from the repository on every read instead of keeping
 * a reference. Null returns the shared NullWishList.
 */
using System;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public class WishList : ICloneable
    {
        #region Private_Variables
        private string _wishListID = "0";
        private string _customerID = "0";
        /// <summary>
        /// By default points at the cart ID of Cart.Null.
        /// </summary>
        private string _cartID = Cart.Null.CartID;       
        #endregion

        #region Constructor
        public WishList()
        {
        }        
        #endregion

        #region Public_Properties

        public static WishList Null
        {
            get { return NullWishList.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }


        public string WishListID
        {
            get { return _wishListID; }
            set { _wishListID = value; }
        }


        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }


        public string CartID
        {
            get { return _cartID; }
            set { _cartID = value; }
        }

        public Cart Cart
        {
            // Makes a repository call on every access. Repeated reads can return different
            // objects.
            get { return DataAccessContext.CartRepository.GetOne( CartID ); }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Makes a shallow copy. Strings are immutable, so the clone's IDs change independently
            // of the original. MemberwiseClone keeps the runtime type, so cloning the Null list
            // yields another NullWishList.
            WishList newWishList = ( WishList )this.MemberwiseClone();

            return newWishList;
        }

        #endregion
    }
}
