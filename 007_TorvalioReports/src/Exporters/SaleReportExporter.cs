/*
 * Writes the sales report for a date range and store to a CSV file, with one line per period and a
 * final totals line, then returns a relative download URL and status text. ExportSellReportData
 * fills _table from SaleReportBuilder. Both the detail loop and GenerateFooter read that field, so
 * the footer can run only after the table is loaded. The currency symbol given at construction
 * prefixes every money cell in the details and the footer.
 */
using Torvalio.Shared.Utilities;
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class SaleReportExporter
    {
        /// <summary>
        /// Prefixed, with no space, to the Total and Average cells and to the footer's total and
        /// average.
        /// </summary>
        string _baseCurrencySymbol;
        /// <summary>
        /// Shared state: ExportSellReportData loads it and GenerateFooter sums over it.
        /// </summary>
        DataTable _table;

        public SaleReportExporter( string baseCurrencySymbol )
        {
            _baseCurrencySymbol = baseCurrencySymbol;
        }

        private string GenerateHeader()
        {
            return "\"Date/Time\",\"Order Total\",\"Number Of Order\",\"Average\",\"Number Of Items Sold\",\"Average Items Per Order\"";
        }

        /// <summary>
        /// The row must contain all six named columns, including NumberOfOrder and AvgQuantity, or
        /// the DataRow indexer throws.
        /// </summary>
        private string GenerateDetail( DataRow row )
        {
            string column1 = row[ "Period" ].ToString();
            string column2 = _baseCurrencySymbol + row[ "Total" ].ToString();
            string column3 = row[ "NumberOfOrder" ].ToString();
            string column4 = _baseCurrencySymbol + row[ "Average" ].ToString();
            string column5 = row[ "Quantity" ].ToString();
            string column6 = row[ "AvgQuantity" ].ToString();
            return column1 + "," + column2 + "," + column3 + "," + column4 + "," + column5 + "," + column6;
        }

        /// <summary>
        /// The footer averages are recomputed from column sums rather than by averaging the
        /// per-period averages. Totals of 100 over 2 orders and 50 over 3 orders give 150 / 5 = 30,
        /// not the mean of 50 and 16.67. Quantities of 8 and 4 then give 12 / 5 = 2.4 items per
        /// order.
        /// </summary>
        private string GenerateFooter()
        {
            decimal total = 0;
            decimal numberOfOrder = 0;
            decimal quantity = 0;

            foreach( DataRow row in _table.Rows )
            {
                total += ConvertUtilities.ToDecimal( row[ "Total" ].ToString() );
                numberOfOrder += ConvertUtilities.ToInt32( row[ "NumberOfOrder" ].ToString() );
                quantity += ConvertUtilities.ToInt32( row[ "Quantity" ].ToString() );
            }

            decimal average = total / numberOfOrder;
            decimal avgQuantity = quantity / numberOfOrder;

            return "\"Total\"," + _baseCurrencySymbol + total +
                "," + numberOfOrder +
                "," + _baseCurrencySymbol + average +
                "," + quantity +
                "," + avgQuantity;            
        }

        public string ExportSellReportData( 
            PeriodType period,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            string storeID,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            SaleReportBuilder builder = new SaleReportBuilder();
            _table = builder.GetReportData(
                period,
                startDate,
                endDate,
                storeID );
            // The name comes from the start and end dates only, and storeID is not part of it.
            // Exports for different stores over the same range therefore share a name, and the
            // later one overwrites the earlier.
            string filePathName =
                "Export/SaleReport_from_" +
                startDate.Month +
                "_" +
                startDate.Day +
                "_" +
                startDate.Year +
                "_to_" +
                endDate.Month +
                "_" +
                endDate.Day +
                "_" +
                endDate.Year +
                ".csv";
            string fullPathFileName = filePhysicalPath + filePathName;
            if( _table.Rows.Count > 0 )
            {
                StreamWriter file = new StreamWriter( fullPathFileName, false  );                
                file.WriteLine( GenerateHeader() );
                
                foreach( DataRow row in _table.Rows )
                {
                    string rowText = GenerateDetail( row );
                    file.WriteLine( rowText );
                }

                // The footer is written only inside the non-empty branch, so GenerateFooter never
                // sees an empty table here.
                file.WriteLine( GenerateFooter() );

                file.Dispose();
            }

            if( _table.Rows.Count == 0 )
            {
                message = "No data to export.";
                message1 = "";
                fileNameLinkText = "";
                return "";
            }
            else
            {
                message = "Export file is successfully create.";
                message1 = "Download ";
                fileNameLinkText = Path.GetFileName( filePathName );
                return "../DownloadFile.aspx?FilePath=../" + filePathName;
            }
        }
    }
}
