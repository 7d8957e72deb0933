/*
 * Maintains the set of stores a blog belongs to in BlogStore. SaveAll replaces the set by deleting
 * every row for the blog and then inserting one row per store ID. GetByBlogID reads the IDs back
 * as strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class BlogStoreAccess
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

        public void SaveAll( string blogID, IList<string> storeIDs )
        {
            // The delete runs first so the stored set ends up equal to storeIDs. An empty list
            // leaves the blog with no stores.
            DeleteByBlogID( blogID );
            Create( blogID, storeIDs );
        }


        public void Create( string blogID, IList<string> storeIDs )
        {
            int result;

            // Sends one INSERT per store ID, in list order. An empty list inserts nothing.
            foreach( string storeID in storeIDs )
            {
                string insertBlogStore =
                    "INSERT INTO BlogStore " +
                    "(BlogID, StoreID) VALUES (@BlogID, @StoreID); ";

                DbParameter[] insertBlogStoreParameters = new DbParameter[2];
                insertBlogStoreParameters[0] = DataAccess.CreateParameterString( blogID );
                insertBlogStoreParameters[1] = DataAccess.CreateParameterString( storeID );

                result = DataAccess.ExecuteNonQuery( insertBlogStore, insertBlogStoreParameters );

                // A row count other than one is logged and thrown. This ends the loop, with the
                // earlier stores of this call already inserted.
                if( result != 1 )
                {
                    ApplicationException ex =
                        new ApplicationException(
                            "Failed creating blog. Inserting into BlogStore returns " +
                            result.ToString() );

                    DataAccessHelper.LogError.Invoke( ex );

                    throw ex;
                }
            }
        }

        /// <summary>
        /// The affected-row count is ignored, so a blog with no store rows is not an error.
        /// </summary>
        public void DeleteByBlogID( string blogID )
        {
            string deleteFromBlogStore =
                "DELETE FROM BlogStore WHERE BlogID = @BlogID; ";

            DbParameter[] deleteBlogParameters = new DbParameter[1];
            deleteBlogParameters[0] = DataAccess.CreateParameterString( blogID );

            DataAccess.ExecuteNonQuery( deleteFromBlogStore, deleteBlogParameters );
        }

        /// <summary>
        /// Returns the blog's store IDs in the order the query yields them, or an empty list when
        /// it has none.
        /// </summary>
        public IList<string> GetByBlogID( string blogID )
        {
            string sql =
                "SELECT StoreID FROM BlogStore " +
                "WHERE BlogID = @BlogID; ";

            DataTable table;

            DbParameter[] customerParameters = new DbParameter[1];
            customerParameters[0] = DataAccess.CreateParameterString( blogID );

            table = DataAccess.ExecuteSelect( sql, customerParameters );

            return ConvertToStoreIDs( table );
        }

        #endregion
    }
}
