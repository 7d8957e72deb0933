/*
 * Reads and writes cart rows with parameterized SQL through the shared DataAccess helpers, and
 * hands each cart's items to a separate item-access object. Create and update stamp the dates on
 * the cart passed in, write the Cart row, save all its items, and return that same instance.
 * Delete removes the items before the cart row. A lookup maps the first matching row into a new
 * Cart, or returns Cart.Null when nothing matches.
 */
using System;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Data.Implementation;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Domain.Products;
using Torvalio.Base.Data;

namespace Torvalio.Data
{
    public class CartRepositoryNoCache : ICartRepository
    {
        private const string AllCartFields =
            " CartID, CreateDate, UpdateDate ";

        private CartItemAccess _cartItemAccess = new CartItemAccess();


        #region Private

        /// <summary>
        /// Maps only the three Cart columns, so cart items are not read from the database here.
        /// </summary>
        private Cart CreateOneFromRow( DataRow row )
        {
            Cart cart = new Cart();

            cart.CartID = row["CartID"].ToString();
            cart.CreateDate = ConvertUtilities.ToDateTime( row["CreateDate"] );
            cart.UpdateDate = ConvertUtilities.ToDateTime( row["UpdateDate"] );

            return cart;
        }

        #endregion

        #region Public

        public Cart CreateWhole( Cart cart )
        {
            // Both dates come from one read of DateTime.Now, so a new cart's CreateDate and
            // UpdateDate are equal.
            cart.CreateDate = DateTime.Now;
            cart.UpdateDate = cart.CreateDate;

            string sql = "INSERT INTO Cart (CartID, CreateDate, UpdateDate) " +
                "VALUES (@CartID, @CreateDate, @UpdateDate); ";

            // The parameters are created without names and filled in the order their placeholders
            // appear in the statement, so keep the two in step.
            DbParameter[] dbParams = new DbParameter[3];

            dbParams[0] = DataAccess.CreateParameterString( cart.CartID );
            dbParams[1] = DataAccess.CreateParameterDateTime( cart.CreateDate );
            dbParams[2] = DataAccess.CreateParameterDateTime( cart.UpdateDate );

            DataAccess.ExecuteNonQuery( sql, dbParams );

            // The items are saved only after the Cart row has been inserted.
            _cartItemAccess.SaveAll( cart.CartID, cart.CartItems );

            return cart;
        }

        public Cart UpdateWhole( Cart cart )
        {
            // Only UpdateDate is refreshed. CreateDate is written back from the cart passed in, so
            // the caller must supply its original value.
            cart.UpdateDate = DateTime.Now;

            string sql = "UPDATE Cart SET CreateDate = @CreateDate, UpdateDate = @UpdateDate " +
                           "WHERE CartID = @CartID; ";

            DbParameter[] dbParams = new DbParameter[3];

            dbParams[0] = DataAccess.CreateParameterDateTime( cart.CreateDate );
            dbParams[1] = DataAccess.CreateParameterDateTime( cart.UpdateDate );
            // CartID comes last here because its placeholder is in the WHERE clause, after the two
            // SET values.
            dbParams[2] = DataAccess.CreateParameterString( cart.CartID );

            DataAccess.ExecuteNonQuery( sql, dbParams );
            _cartItemAccess.SaveAll( cart.CartID, cart.CartItems );

            return cart;
        }

        public void Delete( string cartID )
        {
            // The items are removed first, so no item rows remain for a cart that no longer
            // exists.
            DataAccessContext.CartItemRepository.DeleteByCartID( cartID );

            string sql = "DELETE FROM Cart WHERE CartID = @CartID";
            DbParameter[] dbParams = new DbParameter[1];
            dbParams[0] = DataAccess.CreateParameterString( cartID );

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        public Cart GetOne( string shoppingCartID )
        {
            string sql = "SELECT  CartID, CreateDate, UpdateDate " +
                "FROM Cart " +
                "WHERE CartID = @CartID; ";

            DataTable table;

            DbParameter[] dbParams = new DbParameter[1];
            dbParams[0] = DataAccess.CreateParameterString( shoppingCartID );

            table = DataAccess.ExecuteSelect( sql, dbParams );

            // Only the first row is used, and an unknown ID gives Cart.Null.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Cart.Null;
        }

        #endregion
    }
}
