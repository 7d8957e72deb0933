/*
 * Keeps the ProductOptionGroup rows that link a product to option groups, each row with a UseStock
 * flag. SaveAll replaces a product's whole set by deleting its rows and then inserting each given
 * group. GetByProductID reads the links back as ProductOptionGroup objects built with the caller's
 * culture.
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
    internal class ProductOptionGroupAccess
    {
        /// <summary>
        /// Copies only OptionGroupID and UseStock into each object; the product ID is not kept on
        /// it. An empty table gives an empty list.
        /// </summary>
        private IList<ProductOptionGroup> ConvertProductOptionGroupTableToList( Culture culture, DataTable table )
        {
            IList<ProductOptionGroup> list = new List<ProductOptionGroup>( );
            foreach ( DataRow row in table.Rows )
            {
                ProductOptionGroup productOptionGroup = new ProductOptionGroup( culture );
                productOptionGroup.OptionGroupID = row[ "OptionGroupID" ].ToString( );
                productOptionGroup.UseStock = ConvertUtilities.ToBoolean( row[ "UseStock" ] );
                list.Add( productOptionGroup );
            }

            return list;
        }


        #region public methods

        /// <summary>
        /// The delete comes before the insert, so the stored links match productOptionGroups
        /// exactly; an empty list unlinks every option group from the product.
        /// </summary>
        public void SaveAll( string productID, IList<ProductOptionGroup> productOptionGroups )
        {
            DeleteByProductID( productID );
            InsertOptionGroups( productID, productOptionGroups );
        }

        /// <summary>
        /// Issues one INSERT per group in list order, all under the given productID, whatever the
        /// objects themselves hold.
        /// </summary>
        private void InsertOptionGroups(
            string productID, IList<ProductOptionGroup> productOptionGroups )
        {
            int count;

            foreach ( ProductOptionGroup productOptionGroup in productOptionGroups )
            {
                string sqlCmd =
                "INSERT INTO ProductOptionGroup " +
                "(ProductID ,OptionGroupID, UseStock ) " +
                "VALUES ( @ProductID, @OptionGroupID, @UseStock );";

                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(productID),
                    DataAccess.CreateParameterString(productOptionGroup.OptionGroupID),
                    DataAccess.CreateParameterBool(productOptionGroup.UseStock)
			    };

                count = DataAccess.ExecuteNonQuery( sqlCmd, parameters );
            }
        }

        /// <summary>
        /// Returns how many links were removed, which is 0 for a product without option groups.
        /// </summary>
        public int DeleteByProductID( string productID )
        {
            string sqlCmd =
                "DELETE FROM ProductOptionGroup " +
                "WHERE ProductID = @ProductID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)				
			};

            return DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// The query has no ORDER BY, so the list's order is whatever the database returns.
        /// </summary>
        public IList<ProductOptionGroup> GetByProductID( Culture culture, string productID )
        {
            string sqlCmd =
                "SELECT ProductID, OptionGroupID, UseStock " +
                "FROM ProductOptionGroup " +
                "WHERE ProductID = @ProductID; ";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            return ConvertProductOptionGroupTableToList( culture, table );
        }

        #endregion
    }
}
