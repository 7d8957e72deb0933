/*
 * Keeps a product's custom default and minimum price in ProductCustomPrice, one row looked up by
 * ProductID. Create and Update take ProductID from the product and both decimals from
 * product.ProductCustomPrice, then return the same product object. Neither checks the affected row
 * count, so Update on a product without a row changes nothing and raises no error. IsExistItem
 * tells whether such a row is present, and GetDetails returns it as a Hashtable or null.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using DataAccess = Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    class ProductCustomPriceAccess
    {
        /// <summary>
        /// Column list used by GetDetails; the Hashtable keys come from these columns.
        /// </summary>
        private const string AllProductCustomPriceFields = "ProductID, DefaultPrice, MinimumPrice";

        public Product Create( Product product )
        {
            const string insertText =
                "INSERT INTO ProductCustomPrice " +
                " (ProductID, DefaultPrice, MinimumPrice) " +
                "VALUES (@ProductID, @DefaultPrice, @MinimumPrice);";

            DataAccess.DataAccess.ExecuteNonQuery( insertText,
                DataAccess.DataAccess.CreateParameterString( product.ProductID ),
                DataAccess.DataAccess.CreateParameterDecimal( product.ProductCustomPrice.DefaultPrice ),
                DataAccess.DataAccess.CreateParameterDecimal( product.ProductCustomPrice.MinimumPrice ) );

            return product;
        }

        /// <summary>
        /// Parameters are passed in the order the placeholders appear in the statement, which puts
        /// ProductID last here and first in Create.
        /// </summary>
        public Product Update( Product product )
        {
            const string updateText =
                "UPDATE ProductCustomPrice SET " +
                "DefaultPrice = @DefaultPrice, " +
                "MinimumPrice = @MinimumPrice " +
                "WHERE ProductID = @ProductID;";

            DataAccess.DataAccess.ExecuteNonQuery( updateText,
                DataAccess.DataAccess.CreateParameterDecimal( product.ProductCustomPrice.DefaultPrice ),
                DataAccess.DataAccess.CreateParameterDecimal( product.ProductCustomPrice.MinimumPrice ),
                DataAccess.DataAccess.CreateParameterString( product.ProductID ) );

            return product;
        }

        public void DeleteByProductID( string productID )
        {
            const string deleteText =
                "DELETE FROM ProductCustomPrice WHERE ProductID = @ProductID;";

            DataAccess.DataAccess.ExecuteNonQuery( deleteText,
                DataAccess.DataAccess.CreateParameterString( productID ) );
        }
        
        /// <summary>
        /// Only the first matching row is converted. When the product has no custom price row, the
        /// result is null rather than an empty Hashtable.
        /// </summary>
        public Hashtable GetDetails( string productID )
        {
            const string selectText =
                "SELECT " + AllProductCustomPriceFields + " FROM ProductCustomPrice " +
                "WHERE ProductID = @ProductID;";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            if ( result.Rows.Count > 0 )
                return DataAccessConverter.ConvertDataRowToHashtable( result.Rows[ 0 ] );
            else
                return null;
        }

        /// <summary>
        /// True at one or more rows with this ProductID.
        /// </summary>
        public bool IsExistItem( string productID )
        {
            const string selectText =
                "SELECT ProductID " +
                "FROM ProductCustomPrice " +
                "WHERE ProductID = @ProductID;";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            if ( result.Rows.Count > 0 )
                return true;
            else
                return false;
        }
    }
}
