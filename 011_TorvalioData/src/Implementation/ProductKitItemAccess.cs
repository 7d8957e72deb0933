/*
 * Reads and writes ProductKitItem rows, each tying one product into a kit group with a quantity, a
 * user-editable-quantity flag, a sort order and a default flag. Writes take three shapes: deletes
 * by product, by group or by the pair; SaveAll, which wipes a group and reinserts the given list;
 * and UpdateSortOrder, which renumbers items from the order of an array. Single-item lookups
 * return the ProductKitItem.Null sentinel instead of null when nothing matches. The group query
 * joins product names for a culture and takes a caller-given sort column, which CreateSortByText
 * screens before it is pasted into the SQL.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    internal class ProductKitItemAccess
    {
        /// <summary>
        /// Builds one item from a row that must carry all six ProductKitItem columns;
        /// ConvertUtilities does the integer and flag conversions.
        /// </summary>
        private ProductKitItem CreateOneFromRow( DataRow row )
        {
            ProductKitItem productKitItem = new ProductKitItem( );
            productKitItem.ProductKitGroupID = row[ "ProductKitGroupID" ].ToString( );
            productKitItem.ProductID = row[ "ProductID" ].ToString( );
            productKitItem.Quantity = ConvertUtilities.ToInt32( row[ "Quantity" ] );
            productKitItem.IsUserDefinedQuantity = ConvertUtilities.ToBoolean( row[ "IsUserDefinedQuantity" ] );
            productKitItem.SortOrder = ConvertUtilities.ToInt32( row[ "SortOrder" ] );
            productKitItem.IsDefault = ConvertUtilities.ToBoolean( row[ "IsDefault" ] );

            return productKitItem;
        }

        /// <summary>
        /// Applies the same field mapping as CreateOneFromRow to every row, in table order; an
        /// empty table gives an empty list.
        /// </summary>
        private IList<ProductKitItem> ConvertProductKitItemTableToList( DataTable table )
        {
            IList<ProductKitItem> list = new List<ProductKitItem>( );
            foreach ( DataRow row in table.Rows )
            {
                ProductKitItem productKitItem = new ProductKitItem( );
                productKitItem.ProductKitGroupID = row[ "ProductKitGroupID" ].ToString( );
                productKitItem.ProductID = row[ "ProductID" ].ToString( );
                productKitItem.Quantity = ConvertUtilities.ToInt32( row[ "Quantity" ] );
                productKitItem.IsUserDefinedQuantity = ConvertUtilities.ToBoolean( row[ "IsUserDefinedQuantity" ] );
                productKitItem.SortOrder = ConvertUtilities.ToInt32( row[ "SortOrder" ] );
                productKitItem.IsDefault = ConvertUtilities.ToBoolean( row[ "IsDefault" ] );
                list.Add( productKitItem );
            }

            return list;
        }

        /// <summary>
        /// Turns a caller's sort text into an ORDER BY clause, or into an empty string, which
        /// leaves the query unsorted. Only comma-separated names made of letters, digits,
        /// underscores and dots, each with an optional ASC or DESC, pass the pattern. Anything
        /// else, such as text with a semicolon or a quote, is dropped rather than spliced into the
        /// SQL. For example, "SortOrder DESC, Quantity" becomes " ORDER BY SortOrder DESC,
        /// Quantity".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim( ) == "" )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else if ( sortBy.ToLower( ) == "productid" )
                return " ORDER BY ProductKitItem." + sortBy;
            else
                return " ORDER BY " + sortBy;
        }

        /// <summary>
        /// Removes the product from every group it belongs to and returns the number of rows
        /// affected.
        /// </summary>
        public int DeleteByProductID( string productID )
        {
            string sqlCmd =
                "DELETE FROM ProductKitItem " +
                "WHERE ProductID = @ProductID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)				
			};

            return DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Empties one group and returns how many items were removed, which is 0 when the group had
        /// none.
        /// </summary>
        public int DeleteByProductKitGroupID( string productKitGroupID )
        {
            string sqlCmd =
                "DELETE FROM ProductKitItem " +
                "WHERE ProductKitGroupID = @ProductKitGroupID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productKitGroupID)				
			};

            return DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Removes a single product from a single group; a row is deleted only when both IDs match.
        /// </summary>
        public int DeleteProductKitItem( string productID, string productKitGroupID )
        {
            string sqlCmd =
                "DELETE FROM ProductKitItem " +
                "WHERE ProductKitGroupID = @ProductKitGroupID " +
                "AND ProductID = @ProductID ;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productKitGroupID),
                DataAccess.CreateParameterString(productID)
			};

            return DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Issues one INSERT per item in list order; every row gets the passed group ID, whatever
        /// group ID the item itself carries.
        /// </summary>
        private void InsertProductKitItem( string productKitGroupID, IList<ProductKitItem> productKitItemList )
        {
            int count;

            foreach ( ProductKitItem productKitItem in productKitItemList )
            {
                string sqlCmd =
                "INSERT INTO ProductKitItem " +
                "(ProductKitGroupID ,ProductID, Quantity, IsUserDefinedQuantity, SortOrder, IsDefault ) " +
                "VALUES ( @ProductKitGroupID, @ProductID, @Quantity, @IsUserDefinedQuantity, @SortOrder, @IsDefault );";

                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(productKitGroupID),
                    DataAccess.CreateParameterString(productKitItem.ProductID),
                    DataAccess.CreateParameterInt32(productKitItem.Quantity),
                    DataAccess.CreateParameterBool(productKitItem.IsUserDefinedQuantity),
                    DataAccess.CreateParameterInt32(productKitItem.SortOrder),
                    DataAccess.CreateParameterBool(productKitItem.IsDefault)
			    };

                count = DataAccess.ExecuteNonQuery( sqlCmd, parameters );
            }
        }

        /// <summary>
        /// Replaces the group's contents. After the delete and the insert, the stored items are
        /// exactly productKitItemList, and an empty list leaves the group empty.
        /// </summary>
        public void SaveAll( string productKitGroupID, IList<ProductKitItem> productKitItemList )
        {
            DeleteByProductKitGroupID( productKitGroupID );
            InsertProductKitItem( productKitGroupID, productKitItemList );
        }

        /// <summary>
        /// Looks up the item by its group and product pair and uses only the first row.
        /// ProductKitItem.Null stands for no match, so callers compare against it rather than
        /// against null.
        /// </summary>
        public ProductKitItem GetOne( string productKitGroupID, string productID )
        {
            string sqlCmd =
                "SELECT ProductKitGroupID ,ProductID, Quantity, IsUserDefinedQuantity, SortOrder, IsDefault " +
                "FROM ProductKitItem " +
                "WHERE ProductKitGroupID = @ProductKitGroupID " +
                "AND ProductID = @ProductID; ";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productKitGroupID),
                DataAccess.CreateParameterString(productID)
            };

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[ 0 ] );
            else
                return ProductKitItem.Null;
        }

        /// <summary>
        /// Loads every item across all groups, with no sorting.
        /// </summary>
        public IList<ProductKitItem> GetAll()
        {
            string sqlCmd =
                "SELECT ProductKitGroupID ,ProductID, Quantity, IsUserDefinedQuantity, SortOrder, IsDefault " +
                "FROM ProductKitItem ";

            DataTable table = DataAccess.ExecuteSelect(sqlCmd);

            return ConvertProductKitItemTableToList(table);
        }

        /// <summary>
        /// Convenience overload that sorts the group's items by SortOrder.
        /// </summary>
        public IList<ProductKitItem> GetByProductKitGroupID( string productKitGroupID, Culture culture )
        {
            return GetByProductKitGroupID( productKitGroupID, "SortOrder", culture );
        }

        /// <summary>
        /// Lists a group's items, sorted by the text that CreateSortByText accepts. The nested LEFT
        /// JOINs keep an item even when its product, or that product's name in the culture, is
        /// missing; in that case Name is null.
        /// </summary>
        public IList<ProductKitItem> GetByProductKitGroupID( string productKitGroupID, string sortBy,
            Culture culture )
        {
            string sqlCmd =
                "SELECT ProductKitGroupID ,ProductKitItem.ProductID, Quantity, IsUserDefinedQuantity, " +
                "SortOrder, IsDefault, Name " +
                "FROM ProductKitItem LEFT JOIN" +
                "    (SELECT Product.ProductID, Name FROM Product" +
                "    LEFT JOIN (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID ) AS N " +
                "ON N.ProductID = ProductKitItem.ProductID " +
                "WHERE ProductKitGroupID = @ProductKitGroupID " +
                CreateSortByText( sortBy );

            DataTable table;

            // The parameters follow the order in which their placeholders appear in the SQL,
            // culture first and group second, so keep them aligned if the text changes.
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(culture.CultureID),
                DataAccess.CreateParameterString(productKitGroupID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            return ConvertProductKitItemTableToList( table );
        }

        /// <summary>
        /// Returns the first item found for the product, or ProductKitItem.Null. The query has no
        /// ORDER BY, so when a product sits in several groups, which row comes first is up to the
        /// database.
        /// </summary>
        public ProductKitItem GetByProductID( string productID )
        {
            string sqlCmd =
                "SELECT ProductKitGroupID ,ProductID, Quantity, IsUserDefinedQuantity, SortOrder, IsDefault " +
                "FROM ProductKitItem " +
                "WHERE ProductID = @ProductID; ";

            DataTable table;
            IList<ProductKitItem> list;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            list = ConvertProductKitItemTableToList( table );

            if ( list.Count > 0 )
                return list[ 0 ];
            else
                return ProductKitItem.Null;
        }

        /// <summary>
        /// Renumbers the group's items from 1 in the array's order: for ["P7", "P3"], P7 gets
        /// SortOrder 1 and P3 gets 2. IDs that are not in the group update no rows, and items left
        /// out of the array keep their old SortOrder.
        /// </summary>
        public void UpdateSortOrder( string productKitGroup, string[] sortedProductKitItems )
        {
            int count = 0;

            foreach ( String productKitItem in sortedProductKitItems )
            {
                // The counter is incremented before use, so numbering starts at 1 rather than 0.
                count++;

                string sqlCmd =
                    "UPDATE ProductKitItem " +
                    "SET SortOrder = @SortOrder " +
                    "WHERE ProductID = @ProductID AND ProductKitGroupID = @ProductKitGroupID;";

                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(count.ToString()),
                    DataAccess.CreateParameterString(productKitItem),
                    DataAccess.CreateParameterString(productKitGroup)
                };

                DataAccess.ExecuteNonQuery( sqlCmd, parameters );
            }
        }
    }
}
