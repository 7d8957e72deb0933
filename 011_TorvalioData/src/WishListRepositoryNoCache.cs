/*
 * Reads and writes the WishList table through the static DataAccess helpers and maps each row to a
 * WishList whose three fields are all strings. Save runs inside a DataTransactionScope and picks
 * an insert or an update from the current ID. Lookups by customer return the first matching ID, or
 * a row-count test. Deletes remove either one customer's rows or every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class WishListRepositoryNoCache : IWishListRepository
    {
        private const string AllWishListFields = " WishListID, CustomerID, CartID ";

        private WishList Create( WishList wishList )
        {
            // The INSERT and SELECT @@Identity run as one batch, so the scalar returned is the key
            // just generated. That key is written back onto the passed object, which is then
            // returned, so the caller's instance is changed in place.
            wishList.WishListID = DataAccess.ExecuteScalar( "INSERT INTO WishList" +
            "( CustomerID, CartID ) VALUES ( @CustomerID, @CartID );" +
            "SELECT @@Identity",
            DataAccess.CreateParameterString( wishList.CustomerID ),
            DataAccess.CreateParameterString( wishList.CartID ) );

            return wishList;
        }

        private WishList Update( WishList wishList )
        {
            DataAccess.ExecuteNonQuery( "UPDATE WishList " +
                "SET CustomerID = @CustomerID, " +
                "    CartID = @CartID " +
                "WHERE WishListID = @WishListID;",
                DataAccess.CreateParameterString( wishList.CustomerID ),
                DataAccess.CreateParameterString( wishList.CartID ),
                DataAccess.CreateParameterString( wishList.WishListID )
            );

            return wishList;
        }

        /// <summary>
        /// Every column goes through ToString, so a database NULL becomes an empty string rather
        /// than a null reference.
        /// </summary>
        private WishList CreateOneFromRow( DataRow row )
        {
            WishList item = new WishList();

            item.WishListID = row["WishListID"].ToString();
            item.CustomerID = row["CustomerID"].ToString();
            item.CartID = row["CartID"].ToString();

            return item;
        }

        private IList<WishList> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }
        /// <summary>
        /// endIndex is inclusive, and the loop is also bounded by the row count. With 3 rows, the
        /// one-argument overload passes 0 and 3: i runs 0, 1, 2 and stops when i reaches 3. With 3
        /// rows, passing 1 and 2 yields rows 1 and 2.
        /// </summary>
        private IList<WishList> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<WishList> wishList = new List<WishList>();

            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                wishList.Add( CreateOneFromRow( table.Rows[i] ) );

            return wishList;
        }

        public WishList Save( WishList wishList )
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                WishList result;

                // An ID that converts to 0 marks an unsaved list, for example a new WishList whose
                // ID was never set, and takes the insert path. Any other value is treated as an
                // existing row to update.
                if (ConvertUtilities.ToInt32( wishList.WishListID ) == 0)
                    result = Create( wishList );
                else
                    result = Update( wishList );

                // The scope is completed only after the insert or update returns. If either one
                // throws, the using block disposes the scope without Complete.
                scope.Complete();

                return result;
            }
        }

        public WishList GetOne( string wishListID )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT " +
                " WishListID, " +
                "CustomerID, " +
                "CartID " +
                "FROM WishList " +
                "WHERE WishListID = @WishListID;",
                DataAccess.CreateParameterString( wishListID ) );

            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );
            else
                return WishList.Null;
        }

        public string GetWishListIDFromCustomerID( string customerID )
        {
            // The scalar is the first column of the first row. The query has no ORDER BY, so if a
            // customer has several lists, which ID comes back is not fixed.
            return DataAccess.ExecuteScalar(
                "SELECT WishListID " +
                "FROM WishList " +
                "WHERE CustomerID = @CustomerID",
                DataAccess.CreateParameterString( customerID ) );
        }
                                       
        /// <summary>
        /// Checks only for a wish list row with this CustomerID, not for the customer anywhere
        /// else.
        /// </summary>
        public bool IsExistCustomer( string customerID )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT WishListID " +
                "FROM WishList " +
                "WHERE CustomerID = @CustomerID",
                DataAccess.CreateParameterString( customerID ) );

            if (table.Rows.Count > 0)
                return true;
            return false;
        }

        public void DeleteAllByCustomerID( string customerID )
        {
            DataAccess.ExecuteNonQuery( "DELETE FROM WishList WHERE CustomerID = @CustomerID",
            DataAccess.CreateParameterString( customerID ) );
        }

        public void DeleteAll()
        {
            // The statement carries no WHERE clause and removes every wish list row.
            DataAccess.ExecuteSelect( "DELETE FROM WishList;" );
        }
    }
}
