/*
 * Writes the best-selling report as a tab-separated file under an Export folder and returns a
 * relative download page address for it. ExportBestSellerReportData picks a sort to match the
 * report type and fetches unpaged data from BestSellingReportBuilder, using the culture given to
 * the constructor. It then writes a header plus one line per row and reports the outcome through
 * three out strings.
 */
using System;
using System.Data;
using System.IO;
using Torvalio;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;
using Torvalio.Shared.Utilities;

namespace Torvalio.Reports.Exporters
{
    public class BestSellerReportExporter
    {
        /// <summary>
        /// Prefixed verbatim to both price columns; no number formatting is applied.
        /// </summary>
        private string _baseCurrencySymbol;
        /// <summary>
        /// Passed to the builder, whose query uses it to pick product names from ProductLocale.
        /// </summary>
        private string _cultureID;

        public BestSellerReportExporter( string baseCurrencySymbol, string cultureID )
        {
            _baseCurrencySymbol = baseCurrencySymbol;
            _cultureID = cultureID;
        }

        private string GenerateHeader()
        {
            // Header names are quoted and separated by tabs. Detail lines use the same column
            // order but write their values unquoted.
            return "\"Name\"\t\"SKU\"\t\"Total Price\"\t\"Total Items Sold\"\t\"Unit Price\"";
        }

        private string GenerateDetail( DataRow row )
        {
            string name = row [ "Name" ].ToString();
            string sku = row [ "SKU" ].ToString();
            // Prices are the raw values' ToString output, so decimal formatting follows the
            // current culture.
            string totalPrice = _baseCurrencySymbol + row [ "ProductPrice" ].ToString();
            string totalQuantity = row [ "ProductQuantity" ].ToString();
            string price = _baseCurrencySymbol + row [ "Price" ].ToString();


            return name + "\t"
                + sku + "\t"
                + totalPrice + "\t"
                + totalQuantity + "\t"
                + price;
        }

        public string ExportBestSellerReportData( BestSellReportType bestSellReportType, PeriodType period, string numDisplay,
            string filePhysicalPath, string storeID, DateTime startDate, DateTime endDate,
            out string message, out string message1, out string fileNameLinkText )
        {
            // Sort matches the ranking: units for NumberOfProduct and revenue for
            // ProductTotalPrice. Other types leave the sort empty.
            string _sortby = string.Empty;
            if ( bestSellReportType == BestSellReportType.NumberOfProduct )
                _sortby = "ProductQuantity DESC";
            else if ( bestSellReportType == BestSellReportType.ProductTotalPrice )
                _sortby = "ProductPrice DESC";

            BestSellingReportBuilder builder = new BestSellingReportBuilder();
            DataTable table = builder.GetBestSellingReportData( _sortby, _cultureID, period, bestSellReportType, numDisplay, storeID, startDate, endDate );
            // The file name carries the count, the report type name and both dates as
            // month_day_year, e.g. numDisplay "10" with NumberOfProduct gives
            // "BestSelling_Top10_NumberOfProduct Report_from_...". filePhysicalPath is joined
            // without a separator, so it must end with one.
            string physicalPath = "Export/BestSelling_Top" + numDisplay + "_" + bestSellReportType + " Report_from_" + startDate.Month + "_" + startDate.Day + "_"
                + startDate.Year + "_to_" + endDate.Month + "_" + endDate.Day + "_" + endDate.Year + ".csv";

            string path = filePhysicalPath + physicalPath;

            if ( table.Rows.Count > 0 )
            {
                // Passing false for append overwrites an earlier export with the same name.
                // Encoding.Unicode writes UTF-16 with a byte order mark.
                StreamWriter stream = new StreamWriter( path, false, System.Text.Encoding.Unicode );
                stream.WriteLine( GenerateHeader() );

                foreach ( DataRow row in table.Rows )
                {
                    string details = GenerateDetail( row );
                    stream.WriteLine( details );
                }

                stream.Dispose();
            }

            // With no rows, no file is created, and an empty string is returned together with the
            // matching messages.
            if ( table.Rows.Count == 0 )
            {
                message = "No data to export.";
                message1 = "";
                fileNameLinkText = "";
                return "";
            }

            message = "Export file is successfully create.";
            message1 = "Download ";
            // The link text is only the file name, while the returned address points the download
            // page at the relative Export path.
            fileNameLinkText = Path.GetFileName( physicalPath );
            return "../DownloadFile.aspx?FilePath=../" + physicalPath;
        }
    }
}
