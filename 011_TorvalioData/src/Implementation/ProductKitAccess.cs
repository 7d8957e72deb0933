/*
 * Reads and writes ProductKit rows, which attach kit groups to a product, each row holding a
 * product ID, a kit group ID and a sort order. SaveAll replaces a product's whole set: it runs
 * DeleteByProductID and then inserts each entry, so callers pass the complete list every time.
 * Reads come back either as ProductKit objects built with the caller's culture or as bare group ID
 * strings. Every statement goes through the shared DataAccess helper with parameters rather than
 * inlined values.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Torvalio;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    internal class ProductKitAccess
    {
        /// <summary>
        /// Maps each row to a ProductKit that carries only the group ID and the sort order, so the
        /// ProductID column the queries also select is not copied. An empty table gives an empty
        /// list, never null.
        /// </summary>
        private IList<ProductKit> ConvertProductKitTableToList( Culture culture, DataTable table )
        {
            IList<ProductKit> list = new List<ProductKit>( );
            foreach ( DataRow row in table.Rows )
            {
                ProductKit productKit = new ProductKit( culture );
                productKit.ProductKitGroupID = row[ "ProductKitGroupID" ].ToString( );
                productKit.SortOrder = ConvertUtilities.ToInt32( row[ "SortOrder" ] );
                list.Add( productKit );
            }

            return list;
        }

        #region public methods

        /// <summary>
        /// Removes every kit row of the product; a product with no rows affects nothing in this
        /// statement.
        /// </summary>
        public void DeleteByProductID( string productID )
        {
            string sqlCmd =
                "DELETE FROM ProductKit " +
                "WHERE ProductID = @ProductID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)				
			};

            DataAccess.ExecuteNonQuery( sqlCmd, parameters );

            // Delete those group if it is no longer use any productKit.
            foreach ( string productKitGroupID in GetProductKitGroupIDsByProductID( productID ) )
            {
                DataAccessContext.ProductKitGroupRepository.Delete( productKitGroupID );
            }
        }

        /// <summary>
        /// Returns the number of rows the delete affected, so 0 means no product was linked to the
        /// group.
        /// </summary>
        public int DeleteByProductKitGroupID( string productKitGroupID )
        {
            string sqlCmd =
                "DELETE FROM ProductKit " +
                "WHERE ProductKitGroupID = @ProductKitGroupID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productKitGroupID)				
			};

            return DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Issues one INSERT per entry in list order and binds the given productID rather than any
        /// ID on the entries. An empty list inserts nothing.
        /// </summary>
        private void InsertProductKit( string productID, IList<ProductKit> productKitList )
        {
            int count;

            foreach (ProductKit productKit in productKitList )
            {
                string sqlCmd =
                "INSERT INTO ProductKit " +
                "(ProductID ,ProductKitGroupID, SortOrder ) " +
                "VALUES ( @ProductID, @ProductKitGroupID, @SortOrder );";

                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(productID),
                    DataAccess.CreateParameterString(productKit.ProductKitGroupID),
                    DataAccess.CreateParameterInt32(productKit.SortOrder)
			    };

                count = DataAccess.ExecuteNonQuery( sqlCmd, parameters );
            }
        }

        /// <summary>
        /// The delete runs before the insert, so the stored set ends up exactly equal to
        /// productKitList. An empty list leaves the product with no kit rows.
        /// </summary>
        public void SaveAll( string productID, IList<ProductKit> productKitList )
        {
            DeleteByProductID( productID );
            InsertProductKit( productID, productKitList );
        }


        /// <summary>
        /// Rows come back ordered by SortOrder, so the list is in display order. The culture is
        /// only passed through to each ProductKit.
        /// </summary>
        public IList<ProductKit> GetByProductID( Culture culture, string productID )
        {
            string sqlCmd =
                "SELECT ProductID ,ProductKitGroupID, SortOrder " +
                "FROM ProductKit " +
                "WHERE ProductID = @ProductID " +
                "ORDER BY SortOrder; ";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            return ConvertProductKitTableToList( culture, table );
        }

        /// <summary>
        /// Returns group IDs in whatever order the database yields, because this query has no ORDER
        /// BY. A product with no rows gives an empty list.
        /// </summary>
        public IList<string> GetProductKitGroupIDsByProductID( string productID )
        {
            IList<string> productKitGroupIDs = new List<string>( );
            string sqlCmd =
                    "SELECT ProductID ,ProductKitGroupID, SortOrder " +
                    "FROM ProductKit " +
                    "WHERE ProductID = @ProductID; ";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};
            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            foreach ( DataRow row in table.Rows )
            {
                productKitGroupIDs.Add( row[ "ProductKitGroupID" ].ToString( ) );
            }
            return productKitGroupIDs;
        }
        #endregion
    }
}
