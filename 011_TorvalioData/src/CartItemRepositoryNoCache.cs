/*
 * Saves and loads cart items in the CartItem table with parameterized SQL run through DataAccess,
 * reading straight from the database each time. Reads select a fixed column list, and each row is
 * rebuilt into a CartItem: the product is looked up through the product repository, the stored
 * option IDs are parsed, and the gift fields are converted. Writes send every field of the given
 * item and return that same object. Each call lists its parameters in the order the placeholders
 * appear in its SQL.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class CartItemRepositoryNoCache : ICartItemRepository
    {
        #region Private

        /// <summary>
        /// The trailing space matters because GetOne and GetAllByCartID append "FROM" straight
        /// after this text. Rows are read by column name, so the order of the columns here does not
        /// affect parsing.
        /// </summary>
        private const string AllCartItemFields = " CartItemID, CartID, ProductID, OptionItemIDs, Quantity,  Recipient, PersonalNote, NeedPhysical, GiftValue ";

        /// <summary>
        /// Rebuilds the option collection from the stored OptionItemIDs text and the row's product
        /// ID. That text is what Options.ToString() wrote in Create or Update.
        /// </summary>
        OptionItemValueCollection CreateOptions( DataRow row )
        {
            return new OptionItemValueCollection( Culture.Null, row["OptionItemIDs"].ToString(), row["ProductID"].ToString() );
        }

        CartItemGiftDetails CreateCartItemGiftDetails( DataRow row )
        {
            // Recipient and PersonalNote come through as plain text. NeedPhysical and GiftValue go
            // through ConvertUtilities to get a bool and a decimal.
            return new CartItemGiftDetails( row["Recipient"].ToString(), 
                row["PersonalNote"].ToString(), 
                ConvertUtilities.ToBoolean( row["NeedPhysical"] ),
                ConvertUtilities.ToDecimal( row["GiftValue"] ) );
        }

        ICartItem CreateOneFromRow( DataRow row )
        {
            Product product = null;

            // Each row triggers its own product lookup with Culture.Null and Store.Null's StoreID,
            // so a cart with five items costs five product queries.
            product = DataAccessContext.ProductRepository.GetOne( Culture.Null, row["ProductID"].ToString(), Store.Null.StoreID );         
            return new CartItem( row["CartItemID"].ToString(),
                                      row["CartID"].ToString(),
                                      product,
                                      ConvertUtilities.ToInt32( row["Quantity"] ), 
                                      CreateOptions( row ),
                                      CreateCartItemGiftDetails( row ) );

        }

        IList<ICartItem> ConvertTableToList( DataTable table )
        {
            // Passes the row count as an inclusive end index. The loop's own bound on
            // table.Rows.Count keeps this from reading one row too far.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        IList<ICartItem> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<ICartItem> cartItems = new List<ICartItem>();
            // endIndex is inclusive, so both limits are checked. For example, with 3 rows, start 0
            // and end 3, i takes 0, 1 and 2 and then stops at i < 3. An empty table gives an empty
            // list.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
            {
                cartItems.Add( CreateOneFromRow( table.Rows[i] ) );
            }
            return cartItems;
        }

        #endregion

        #region ICartItemRepository Members

        /// <summary>
        /// The caller supplies CartItemID and it is inserted as given. Options are stored as their
        /// ToString() text.
        /// </summary>
        public ICartItem Create( ICartItem cartItem )
        {
            string sql =
                        "INSERT INTO CartItem (CartItemID, CartID, ProductID, OptionItemIDs, Quantity, " +
                        "    Recipient, PersonalNote, NeedPhysical, GiftValue) VALUES (@CartItemID, @CartID, @ProductID, @OptionItemIDs, @Quantity, " +
                        "    @Recipient, @PersonalNote, @NeedPhysical, @GiftValue); ";

            DataAccess.ExecuteNonQuery( sql,
                                            DataAccess.CreateParameterString( cartItem.CartItemID ),
                                            DataAccess.CreateParameterString( cartItem.CartID ),
                                            DataAccess.CreateParameterString( cartItem.ProductID ),
                                            DataAccess.CreateParameterString( cartItem.Options.ToString() ),
                                            DataAccess.CreateParameterInt32( cartItem.Quantity ),
                                            DataAccess.CreateParameterString( cartItem.GiftDetails.Recipient ),
                                            DataAccess.CreateParameterString( cartItem.GiftDetails.PersonalNote ),
                                            DataAccess.CreateParameterBool( cartItem.GiftDetails.NeedPhysical ),
                                            DataAccess.CreateParameterDecimal( cartItem.GiftDetails.GiftValue ) );

            return cartItem;
        }

        public ICartItem Update( ICartItem cartItem )
        {
            string sql =
                        "UPDATE CartItem SET CartID = @CartID, ProductID = @ProductID, " +
                        "    OptionItemIDs = @OptionItemIDs, Quantity = @Quantity, " +
                        "    Recipient = @Recipient, PersonalNote = @PersonalNote, " +
                        "    NeedPhysical = @NeedPhysical, GiftValue = @GiftValue WHERE CartItemID = @CartItemID; ";

            // CartItemID is passed last because its placeholder appears last in the SQL, in the
            // WHERE clause. The item is returned whether or not a row matched.
            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( cartItem.CartID ),
                DataAccess.CreateParameterString( cartItem.ProductID ),
                DataAccess.CreateParameterString( cartItem.Options.ToString() ),
                DataAccess.CreateParameterInt32( cartItem.Quantity ),
                DataAccess.CreateParameterString( cartItem.GiftDetails.Recipient ),
                DataAccess.CreateParameterString( cartItem.GiftDetails.PersonalNote ),
                DataAccess.CreateParameterBool( cartItem.GiftDetails.NeedPhysical ),
                DataAccess.CreateParameterDecimal( cartItem.GiftDetails.GiftValue ),
                DataAccess.CreateParameterString( cartItem.CartItemID ) );

            return cartItem;
        }

        public void Delete( string cartItemID )
        {
            string sql = "DELETE FROM CartItem WHERE CartItemID = @CartItemID; ";

            DataAccess.ExecuteNonQuery( sql,
                                            DataAccess.CreateParameterString( cartItemID ) );
        }

        /// <summary>
        /// Removes every item belonging to the cart in one statement.
        /// </summary>
        public void DeleteByCartID( string cartID )
        {
            string sql = "DELETE FROM CartItem WHERE CartID = @CartID; ";

            DataAccess.ExecuteNonQuery( sql,
                                            DataAccess.CreateParameterString( cartID ) );
        }

        public ICartItem GetOne( string cartItemID )
        {
            string sql = "SELECT " + AllCartItemFields + "FROM CartItem WHERE CartItemID = @CartItemID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect( sql,
                                               DataAccess.CreateParameterString( cartItemID ) );

            // When no row matches, returns the shared NullCartItem instance instead of null, so
            // callers receive an object either way.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else return NullCartItem.Instance;
        }

        public IList<ICartItem> GetAllByCartID( string cartID )
        {
            string sql = "SELECT " + AllCartItemFields + "FROM CartItem WHERE CartID = @CartID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect( sql,
                                               DataAccess.CreateParameterString( cartID ) );

            // Returns an empty list when the cart has no items.
            return ConvertTableToList( table );
        }

        #endregion
    }
}
