/*
 * Maintains which stores a customer belongs to, through the CustomerStore link table. SaveAll
 * replaces a customer's set by deleting all its rows before inserting one row per store ID.
 * GetByCustomerID reads the IDs back, and DeleteByStoreID clears a store's links across all
 * customers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class CustomerStoreAccess
    {
        #region Private Methods

        private IList<string> ConvertToStoreIDs( DataTable table )
        {
            IList<string> storeIDs = new List<string>();

            foreach( DataRow row in table.Rows )
            {
                storeIDs.Add( row["StoreID"].ToString() );
            }

            return storeIDs;
        }

        #endregion

        #region Public Methods

        public void SaveAll( string customerID, IList<string> storeIDs )
        {
            // Deleting first makes the stored set equal to storeIDs after the call. An empty list
            // leaves the customer in no store.
            DeleteByCustomerID( customerID );
            Create( customerID, storeIDs );
        }


        public void Create( string customerID, IList<string> storeIDs )
        {
            int result;

            // Sends one INSERT per store ID, in list order. An empty list inserts nothing.
            foreach( string storeID in storeIDs )
            {
                string insertCustomerStore =
                    "INSERT INTO CustomerStore " +
                    "(CustomerID, StoreID) VALUES (@CustomerID, @StoreID); ";

                DbParameter[] insertCustomerStoreParameters = new DbParameter[2];
                insertCustomerStoreParameters[0] = DataAccess.CreateParameterString( customerID );
                insertCustomerStoreParameters[1] = DataAccess.CreateParameterString( storeID );

                result = DataAccess.ExecuteNonQuery( insertCustomerStore, insertCustomerStoreParameters );

                // Any row count other than one is logged and thrown, which stops the loop. Stores
                // inserted earlier in this call remain.
                if( result != 1 )
                {
                    ApplicationException ex =
                        new ApplicationException(
                            "Failed creating customer. Inserting into CustomerStore returns " +
                            result.ToString() );

                    DataAccessHelper.LogError.Invoke( ex );

                    throw ex;
                }
            }
        }

        /// <summary>
        /// The affected-row count is ignored, so a customer without rows is not an error.
        /// </summary>
        public void DeleteByCustomerID( string customerID )
        {
            string deleteFromCustomerStore =
                "DELETE FROM CustomerStore WHERE CustomerID = @CustomerID; ";

            DbParameter[] deleteCustomerParameters = new DbParameter[1];
            deleteCustomerParameters[0] = DataAccess.CreateParameterString( customerID );

            DataAccess.ExecuteNonQuery( deleteFromCustomerStore, deleteCustomerParameters );
        }

        /// <summary>
        /// This statement runs against the CustomerStore table.
        /// </summary>
        public void DeleteByStoreID( string storeID )
        {
            // Removes the link from every customer to this store and leaves each customer's other
            // store links in place.
            string deleteFromStore =
                "DELETE FROM CustomerStore WHERE StoreID = @StoreID; ";

            DbParameter[] deleteStoreParameters = new DbParameter[1];
            deleteStoreParameters[0] = DataAccess.CreateParameterString( storeID );

            DataAccess.ExecuteNonQuery( deleteFromStore, deleteStoreParameters );
        }

        /// <summary>
        /// Returns the customer's store IDs as strings, or an empty list when there are none.
        /// </summary>
        public IList<string> GetByCustomerID( string customerID )
        {
            string sql =
                "SELECT StoreID FROM CustomerStore " +
                "WHERE CustomerID = @CustomerID; ";

            DataTable table;

            DbParameter[] customerParameters = new DbParameter[1];
            customerParameters[0] = DataAccess.CreateParameterString( customerID );

            table = DataAccess.ExecuteSelect( sql, customerParameters );

            return ConvertToStoreIDs( table );
        }

        #endregion
    }
}
