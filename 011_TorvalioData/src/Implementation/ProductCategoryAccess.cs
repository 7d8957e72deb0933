/*
 * Saves which categories a product belongs to in ProductCategory, and keeps each category's
 * SortOrder when the product is saved again. Both SaveAll overloads run three steps in order: read
 * the product's current rows into a CategoryID-to-SortOrder map, delete every row for the product,
 * then insert one row per requested category. Each row takes its old SortOrder from the map, or
 * "0" for a new category. The map must be read before the delete; reading it after would reset
 * every SortOrder to "0". The overload that takes a visible-ID list also reports, through an out
 * flag, whether any saved category is in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Data;
using Torvalio.Shared.DataAccess;
using DataAccess = Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    class ProductCategoryAccess
    {
        /// <summary>
        /// Returns CategoryID as text for each row, in the row order the query returned; an empty
        /// table gives an empty list.
        /// </summary>
        private IList<string> ConvertToCategoryIDs(DataTable table)
        {
            IList<string> categoryIDs = new List<string>();

            foreach (DataRow row in table.Rows)
            {
                categoryIDs.Add(row["CategoryID"].ToString());
            }

            return categoryIDs;
        }

        /// <summary>
        /// Reads every ProductCategory row of the product and keeps only the categories that are
        /// also in categoryIDs, so categories being dropped carry no SortOrder forward. Example:
        /// existing rows (A, 3) and (B, 5) with categoryIDs [B, C] give {B: "5"}.
        /// </summary>
        private Dictionary<string, string> SetProductCategorySortOrder(string productID, IList<string> categoryIDs)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            const string selectText =
                "SELECT * FROM ProductCategory WHERE ProductID = @ProductID; ";
            DataTable result = DataAccess.DataAccess.ExecuteSelect(selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );
            foreach ( DataRow row in result.Rows )
            {
                if ( categoryIDs.Contains( row[ "CategoryID" ].ToString() ) )
                {
                    // A DBNull CategoryID reads as an empty string and only gets here if
                    // categoryIDs holds an empty string. The key is then stored as "0". The change
                    // touches only the in-memory row.
                    if ( string.IsNullOrEmpty( row[ "CategoryID" ].ToString() ) )
                    {
                        row[ "CategoryID" ] = "0";
                    }
                    // Dictionary.Add throws if the same CategoryID appears in two rows for this
                    // product.
                    dict.Add( row[ "CategoryID" ].ToString(), row[ "SortOrder" ].ToString() );
                }                
            }


           
            return dict;
        }

        /// <summary>
        /// Replaces the product's categories with categoryIDs. Continuing the example, rows (A, 3)
        /// and (B, 5) saved with [B, C] end up as (B, 5) and (C, 0). An empty list leaves the
        /// product with no category rows.
        /// </summary>
        public void SaveAll(string productID, IList<string> categoryIDs)
        {
            Dictionary<string, string> dict = SetProductCategorySortOrder( productID, categoryIDs );
            DeleteByProductID(productID);
            Create(productID, categoryIDs, dict);
        }

        /// <summary>
        /// Works like the other overload, and sets isParentVisible when any of the categoryIDs is
        /// found in categoryVisibleIDList.
        /// </summary>
        public void SaveAll( string productID, IList<string> categoryIDs, ArrayList categoryVisibleIDList, out bool isParentVisible )
        {
            Dictionary<string, string> dict = SetProductCategorySortOrder( productID, categoryIDs );            
            DeleteByProductID( productID );
            Create( productID, categoryIDs, categoryVisibleIDList, out isParentVisible, dict );
        }        

        /// <summary>
        /// Inserts one row per categoryID. SortOrder is looked up in categoryList and falls back to
        /// "0". It is passed as a string parameter, in the same order as the placeholders.
        /// </summary>
        public void Create(string productID, IList<string> categoryIDs, Dictionary<string,string> categoryList)
        {
            string value = string.Empty;

            foreach (string categoryID in categoryIDs)
            {
                if ( categoryList.ContainsKey( categoryID ) )
                {
                    value = categoryList[categoryID];
                }
                else
                    value = "0";

                const string insertText =
                    "INSERT INTO ProductCategory (ProductID, CategoryID, SortOrder) " +
                    "VALUES (@ProductID, @CategoryID, @SortOrder); " ;

                int ret = DataAccess.DataAccess.ExecuteNonQuery(insertText,
                     DataAccess.DataAccess.CreateParameterString(productID),
                     DataAccess.DataAccess.CreateParameterString(categoryID),
                     DataAccess.DataAccess.CreateParameterString( value ));

                // Anything but exactly one affected row is logged and thrown. Rows inserted
                // earlier in this loop are not removed by this method.
                if (ret != 1)
                {
                    ApplicationException e = new ApplicationException(
                        "Failed creating product. Inserting into ProductCategory returns " + ret.ToString());
                    DataAccessHelper.LogError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// ArrayList.Contains compares with Equals, so only string elements equal to categoryID
        /// match; a boxed number with the same digits would not.
        /// </summary>
        private bool EvaluateParentVisibility( string categoryID, ArrayList categoryVisibleIDList )
        {
            if ( categoryVisibleIDList.Contains( categoryID ) )
                return true;
            else
                return false;
        }

        public void Create( string productID, IList<string> categoryIDs, ArrayList categoryVisibleIDList, out bool isParentVisible, Dictionary<string, string> categoryList )
        {
            // Starts false so that a call with an empty categoryIDs list reports false.
            isParentVisible = false;
            string value = string.Empty;

            foreach ( string categoryID in categoryIDs )
            {
                if ( categoryList.ContainsKey( categoryID ) )
                {
                    value = categoryList[ categoryID ];
                }
                else
                    value = "0";

                const string insertText =
                    "INSERT INTO ProductCategory (ProductID, CategoryID, SortOrder) " +
                    "VALUES (@ProductID, @CategoryID, @SortOrder); ";

                int ret = DataAccess.DataAccess.ExecuteNonQuery( insertText,
                     DataAccess.DataAccess.CreateParameterString( productID ),
                     DataAccess.DataAccess.CreateParameterString( categoryID ),
                     DataAccess.DataAccess.CreateParameterString( value ) );
                
               if ( ret != 1 )
                {
                    ApplicationException e = new ApplicationException(
                        "Failed creating product. Inserting into ProductCategory returns " + ret.ToString() );
                    DataAccessHelper.LogError( e );
                    throw e;
                }

               // Checked only after the row's insert has succeeded. Once the flag is true it stays
               // true for the rest of the loop.
               if ( EvaluateParentVisibility( categoryID, categoryVisibleIDList ) )
                   isParentVisible = true;
            }
        }        

        /// <summary>
        /// Removes every category row of the product; the affected count is not checked, so a
        /// product with no rows is fine.
        /// </summary>
        public void DeleteByProductID(string productID)
        {
            const string deleteText =
                "DELETE FROM ProductCategory WHERE ProductID = @ProductID; ";

            DataAccess.DataAccess.ExecuteNonQuery(deleteText,
                DataAccess.DataAccess.CreateParameterString( productID) );
        }

        /// <summary>
        /// There is no ORDER BY, so the IDs come back in whatever order the database returns.
        /// </summary>
        public IList<string> GetByProductID(string productID)
        {
            const string selectText =
                "SELECT CategoryID FROM ProductCategory WHERE ProductID = @ProductID; ";

            DataTable result = DataAccess.DataAccess.ExecuteSelect(selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            return ConvertToCategoryIDs( result );
        }        
    }
}
