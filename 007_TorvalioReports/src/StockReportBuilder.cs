/*
 * Lists products that track inventory, with each stock row in a given culture's product name. It
 * can optionally keep only rows at or below the configured OutOfStockValue threshold. One query
 * fetches the stock rows. Then each row that has an option combination gets its own extra query,
 * which fills a joined option-name text column. The public methods pick low or all stock, set a
 * ProductID plus OptionCombinationID key, and return either the whole table or a page together
 * with the full count.
 */
using System;
using System.Data;
using Torvalio;
using System.Collections;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain;

namespace Torvalio.Reports
{
    public class StockReportBuilder
    {
        /// <summary>
        /// A null, empty or whitespace-only sortBy gives an empty string; anything else is prefixed
        /// unchanged with ORDER BY.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Only stock rows with StockEnabled = 1, products with UseInventory = 1, and locale rows
        /// matching cultureID are returned.
        /// </summary>
        private DataTable GetStockReport(bool isLowStock, string cultureID)
        {
            ArrayList arrayList = new ArrayList();

            arrayList.Add(
                DataAccess.CreateParameterString( cultureID ) );

            string sql =
                "SELECT Product.ProductID, Product.Sku, ProductStock.Stock, " +
                "ProductStock.OptionCombinationID, ProductLocale.Name " +
                "FROM Product INNER JOIN " +
                "ProductStock ON Product.ProductID = ProductStock.ProductID AND " +
                "ProductStock.StockEnabled = 1 INNER JOIN " +
                "ProductLocale ON Product.ProductID = ProductLocale.ProductID " +
                "AND ProductLocale.CultureID = @CultureID AND Product.UseInventory = 1 ";

            // The threshold is read from configuration and appended as a number. With a value of
            // 5, rows with Stock 5 or lower are kept.
            if (isLowStock == true)
            {
                sql += " AND ProductStock.Stock <= " + DataAccessContext.Configurations.GetIntValue( "OutOfStockValue" );
            }

            DataTable table = DataAccess.ExecuteSelect( sql,
                DataAccess.ConvertArrayListToDbParameters( arrayList ) );

            //Add the option column
            table.Columns.Add( "Option", typeof( string ) );
            // Runs one extra database query for every row that has a non-zero combination, so cost
            // grows with the row count.
            foreach (DataRow row in table.Rows)
            {
                // A combination ID of "0" means the stock row has no options, so it gets an empty
                // Option and skips the query.
                if (row["OptionCombinationID"].ToString() == "0")
                {
                    row[ "Option" ] = "";
                    continue;
                }
                string sql2 = "SELECT OptionCombination.OptionCombinationID, OptionItemLocale.Name, OptionItem.OptionItemID " +
                               "FROM OptionItemLocale INNER JOIN OptionItem ON OptionItemLocale.OptionItemID = OptionItem.OptionItemID " +
                               "INNER JOIN OptionCombination ON OptionItem.OptionItemID = OptionCombination.ProductOptionItemID " +
                               "AND OptionItemLocale.CultureID = @CultureID AND OptionCombination.OptionCombinationID = @OptionCombinationID ";

                ArrayList options = new ArrayList();
                options.Add( DataAccess.CreateParameterString( cultureID ) );
                // The combination ID is passed as a string parameter, taken from the row's text
                // form.
                options.Add( DataAccess.CreateParameterString( row[ "OptionCombinationID" ].ToString() ) );

                DataTable optTable = DataAccess.ExecuteSelect( sql2, DataAccess.ConvertArrayListToDbParameters( options ) );

                string optStr = string.Empty;
                foreach (DataRow optRow in optTable.Rows)
                {
                    optStr += " - " + optRow[ "Name" ];
                }
                // TrimStart removes leading spaces and dashes as characters rather than the " - "
                // string. For example, " - Red - Large" becomes "Red - Large", but a first option
                // name that begins with a dash would lose it too.
                optStr = optStr.TrimStart( " - ".ToCharArray() );
                row[ "Option" ] = optStr;
            }

            return table;
        }

        /// <summary>
        /// The composite key lets one product appear once per option combination. howManyItems
        /// counts all low-stock rows before the page is copied.
        /// </summary>
        public DataTable GetLowStockReport(string cultureID, int startIndex, int endIndex, out int howManyItems)
        {
            DataTable table = GetStockReport(true, cultureID);
            howManyItems = table.Rows.Count;
            DataColumn[] keys = { table.Columns[ "ProductID" ], table.Columns[ "OptionCombinationID" ] };
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        /// <summary>
        /// Same as the paged version, but returns every low-stock row.
        /// </summary>
        public DataTable GetLowStockReport( string cultureID, out int howManyItems )
        {
            DataTable table = GetStockReport( true, cultureID );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = { table.Columns[ "ProductID" ], table.Columns[ "OptionCombinationID" ] };
            table.PrimaryKey = keys;
            return table;
        }

        /// <summary>
        /// The same as the paged low-stock report, but with no threshold filter.
        /// </summary>
        public DataTable GetAllStockReport(string cultureID, int startIndex, int endIndex, out int howManyItems)
        {
            DataTable table = GetStockReport(false, cultureID);
            howManyItems = table.Rows.Count;
            DataColumn[] keys = { table.Columns[ "ProductID" ], table.Columns[ "OptionCombinationID" ] };
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        /// <summary>
        /// Returns every tracked stock row, unpaged, with howManyItems equal to the table's row
        /// count.
        /// </summary>
        public DataTable GetAllStockReport( string cultureID, out int howManyItems )
        {
            DataTable table = GetStockReport( false, cultureID );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = { table.Columns[ "ProductID" ], table.Columns[ "OptionCombinationID" ] };
            table.PrimaryKey = keys;
            return table;
        }
    }
}
