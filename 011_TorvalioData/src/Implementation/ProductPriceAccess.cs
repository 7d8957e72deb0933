/*
 * Persists per-store product prices in the ProductPrice table, where each row holds a product, a
 * store, five price figures and a UseDefault flag for each figure. Rows with StoreID 0 serve as
 * the default set: GetDefaultProductPrice and GetDefaultProductPriceList read them, and
 * CreateFromDefaultByStoreID copies them to seed a store. SaveAll replaces a product's prices for
 * all stores by deleting and reinserting, while the single-row Create adds one store's entry under
 * a store ID the caller chooses. All reads share CreateOneFromRow, so every SELECT must return
 * each column that method reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    internal class ProductPriceAccess
    {
        /// <summary>
        /// Needs all twelve columns in the row; indexing a DataRow by a column name the SELECT left
        /// out throws.
        /// </summary>
        private ProductPrice CreateOneFromRow( DataRow row )
        {
            ProductPrice productPrice = new ProductPrice( );
            productPrice.ProductID = row[ "ProductID" ].ToString( );
            productPrice.StoreID = row[ "StoreID" ].ToString( );
            productPrice.Price = ConvertUtilities.ToDecimal( row[ "Price" ] );
            productPrice.RetailPrice = ConvertUtilities.ToDecimal( row[ "RetailPrice" ] );
            productPrice.WholesalePrice = ConvertUtilities.ToDecimal( row[ "WholesalePrice" ] );
            productPrice.WholesalePrice2 = ConvertUtilities.ToDecimal( row[ "WholesalePrice2" ] );
            productPrice.WholesalePrice3 = ConvertUtilities.ToDecimal( row[ "WholesalePrice3" ] );
            productPrice.UseDefaultPrice = ConvertUtilities.ToBoolean( row[ "UseDefaultPrice" ] );
            productPrice.UseDefaultRetailPrice = ConvertUtilities.ToBoolean( row[ "UseDefaultRetailPrice" ] );
            productPrice.UseDefaultWholeSalePrice = ConvertUtilities.ToBoolean( row[ "UseDefaultWholeSalePrice" ] );
            productPrice.UseDefaultWholeSalePrice2 = ConvertUtilities.ToBoolean( row[ "UseDefaultWholeSalePrice2" ] );
            productPrice.UseDefaultWholeSalePrice3 = ConvertUtilities.ToBoolean( row[ "UseDefaultWholeSalePrice3" ] );

            return productPrice;
        }

        /// <summary>
        /// Maps rows in table order; an empty table gives an empty list.
        /// </summary>
        private IList<ProductPrice> ConvertTableToList( DataTable table )
        {
            IList<ProductPrice> list = new List<ProductPrice>( );
            foreach ( DataRow row in table.Rows )
            {
                list.Add( CreateOneFromRow( row ) );
            }
            return list;
        }

        #region public

        /// <summary>
        /// Clears the product's price rows for every store and then inserts the given list, so the
        /// result is exactly productPrices. Prices for any store left out of the list, including
        /// StoreID 0, are gone afterwards.
        /// </summary>
        public void SaveAll( Product product, IList<ProductPrice> productPrices )
        {
            DeleteByProductID( product.ProductID );
            Create( product, productPrices );
        }

        /// <summary>
        /// Inserts one row per entry under product.ProductID. Each entry keeps its own StoreID,
        /// while any ProductID it carries is ignored.
        /// </summary>
        public void Create( Product product, IList<ProductPrice> productPrices )
        {
            int count;

            foreach ( ProductPrice productPrice in productPrices )
            {
                string sqlCmd =
                "INSERT INTO ProductPrice " +
                "( ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                "  UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
                "  UseDefaultWholeSalePrice3 ) VALUES ( @ProductID, @StoreID, @Price, @RetailPrice, " +
                "  @WholesalePrice, @WholesalePrice2, @WholesalePrice3,  @UseDefaultPrice, @UseDefaultRetailPrice, " +
                "  @UseDefaultWholeSalePrice, @UseDefaultWholeSalePrice2, @UseDefaultWholeSalePrice3 );";

                // The parameters follow the column and placeholder order of the INSERT, so keep
                // them aligned when a column is added.
                DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(product.ProductID),
                    DataAccess.CreateParameterString(productPrice.StoreID),
                    DataAccess.CreateParameterDecimalMoney(productPrice.Price),
                    DataAccess.CreateParameterDecimalMoney(productPrice.RetailPrice),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice2),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice3),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultPrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultRetailPrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice2),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice3)
			    };

                count = DataAccess.ExecuteNonQuery( sqlCmd, parameters );
            }
        }

        /// <summary>
        /// Inserts a single row in which the storeID argument takes the place of
        /// productPrice.StoreID, so one price object can be written for another store. Nothing is
        /// deleted first, so an existing row for the same product and store is not replaced here.
        /// </summary>
        public void Create( Product product, ProductPrice productPrice, string storeID )
        {
            string sqlCmd =
            "INSERT INTO ProductPrice " +
            "( ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
            "  UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
            "  UseDefaultWholeSalePrice3 ) VALUES ( @ProductID, @StoreID, @Price, @RetailPrice, " +
            "  @WholesalePrice, @WholesalePrice2, @WholesalePrice3,  @UseDefaultPrice, @UseDefaultRetailPrice, " +
            "  @UseDefaultWholeSalePrice, @UseDefaultWholeSalePrice2, @UseDefaultWholeSalePrice3 );";

            DbParameter[] parameters =
                {
                    DataAccess.CreateParameterString(product.ProductID),
                    DataAccess.CreateParameterString(storeID),
                    DataAccess.CreateParameterDecimalMoney(productPrice.Price),
                    DataAccess.CreateParameterDecimalMoney(productPrice.RetailPrice),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice2),
                    DataAccess.CreateParameterDecimalMoney(productPrice.WholesalePrice3),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultPrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultRetailPrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice2),
                    DataAccess.CreateParameterBool(productPrice.UseDefaultWholeSalePrice3)
			    };

            DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Removes the product's rows for all stores, the StoreID 0 defaults included.
        /// </summary>
        public void DeleteByProductID( string productID )
        {
            string sqlCmd =
                "DELETE FROM ProductPrice " +
                "WHERE ProductID = @ProductID;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)				
			};

            DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Removes every product's price row for one store.
        /// </summary>
        public void DeleteByStoreID( string storeID )
        {
            string sqlCmd =
                "DELETE FROM ProductPrice " +
                "WHERE StoreID = @StoreID;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(storeID)				
			};

            DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Seeds a store with a copy of every StoreID 0 row: for each product that has a default
        /// row, it inserts one row with the new storeID and the same prices and UseDefault flags.
        /// Products without a default row get nothing.
        /// </summary>
        public void CreateFromDefaultByStoreID( string storeID )
        {
            string sqlCmd =
                "INSERT INTO ProductPrice( " +
                "ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                "UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
                "UseDefaultWholeSalePrice3 ) (SELECT pp.ProductID, @StoreID , " +
                "pp.Price, pp.RetailPrice, pp.WholesalePrice, pp.WholesalePrice2, pp.WholesalePrice3, " +
                "pp.UseDefaultPrice, pp.UseDefaultRetailPrice, pp.UseDefaultWholeSalePrice, pp.UseDefaultWholeSalePrice2, " +
                "pp.UseDefaultWholeSalePrice3 from ProductPrice pp where StoreID = 0);";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(storeID)				
			};

            DataAccess.ExecuteNonQuery( sqlCmd, parameters );
        }

        /// <summary>
        /// Returns the product's rows for every store, defaults included, in database order.
        /// </summary>
        public IList<ProductPrice> GetByProductID( string productID )
        {
            string sqlCmd =
                "SELECT ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                "UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
                "UseDefaultWholeSalePrice3 FROM ProductPrice WHERE ProductID = @ProductID;";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Reads the product's StoreID 0 row. When there is none, it returns a fresh ProductPrice()
        /// rather than null, holding whatever values that constructor sets.
        /// </summary>
        public ProductPrice GetDefaultProductPrice( String productID )
        {
            string sqlCmd =
                "SELECT ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                "UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
                "UseDefaultWholeSalePrice3 FROM ProductPrice WHERE ProductID = @ProductID AND StoreID = 0;";

            DataTable table;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString(productID)
			};

            table = DataAccess.ExecuteSelect( sqlCmd, parameters );

            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[ 0 ] );
            else
                return new ProductPrice( );
        }

        /// <summary>
        /// Returns the default rows for all products, with no ORDER BY.
        /// </summary>
        public IList<ProductPrice> GetDefaultProductPriceList( )
        {
            string sqlCmd =
                "SELECT ProductID, StoreID, Price, RetailPrice, WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                "UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, " +
                "UseDefaultWholeSalePrice3 FROM ProductPrice WHERE StoreID = 0;";

            DataTable table = DataAccess.ExecuteSelect( sqlCmd );

            return ConvertTableToList( table );
        }
        #endregion
    }
}
