/*
 * Exports either the full stock list or the low-stock list as a CSV file named by today's date.
 * Both public methods fetch a table from StockReportBuilder for the given culture and pass it to
 * WriteTableToCSVFile with a sort string from the caller. They then report success or no data from
 * the table's row count and return a relative download URL. Unlike the other exporters, the rows
 * are reordered in memory by DataTable.Select before they are written.
 */
using Torvalio;
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class StockReportExporter
    {
        private string GenerateHeader()
        {
            return "\"Product ID\",\"Product Name\",\"SKU\",\"Product Option\",\"Stock\"";
        }

        /// <summary>
        /// Five cells are joined by commas in header order. Name and option text are written as
        /// their raw ToString values.
        /// </summary>
        private string GenerateDetail( DataRow row )
        {
            string column1 = row[ "ProductID" ].ToString();
            string column2 = row[ "Name" ].ToString();
            string column3 = row[ "SKU" ].ToString();
            string column4 = row[ "Option" ].ToString();
            string column5 = row[ "Stock" ].ToString();
            return column1 + "," + column2 + "," + column3 + "," + column4 + "," + column5;
        }

        private void WriteTableToCSVFile(
            DataTable table,
            string filePhysicalPathName,
            string fullSortText )
        {
            // An empty filter selects every row, so rows.Length equals table.Rows.Count.
            // fullSortText uses DataTable sort syntax, such as "Name ASC, Stock DESC", and must
            // name columns in the table.
            DataRow[] rows = table.Select( "", fullSortText );
            if( rows.Length > 0 )
            {
                StreamWriter file = new StreamWriter( filePhysicalPathName, false );
                file.WriteLine( GenerateHeader() );

                foreach( DataRow row in rows )
                {
                    string rowText = GenerateDetail( row );
                    file.WriteLine( rowText );
                }
                file.Dispose();
            }
        }

        public string ExportAllStockReportData(
            string filePhysicalPath,
            string fullSortText,
            string cultureID,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            int totalItems;
            StockReportBuilder builder = new StockReportBuilder();
            DataTable table = builder.GetAllStockReport( cultureID, out totalItems );
            // The name carries only the current month, day and year, so a second export of the
            // same kind on the same day overwrites the first.
            DateTime now = DateTime.Now;
            string filePathName =
                "Export/StockReport_All_" +
                now.Month +
                "_" +
                now.Day +
                "_" +
                now.Year +
                ".csv";
            string fullPathFileName = filePhysicalPath + filePathName;

            // The file is written before the row check below. Both steps see the same rows, so
            // success is reported only when a file was written.
            WriteTableToCSVFile( table, fullPathFileName, fullSortText );

            if( table.Rows.Count == 0 )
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

        public string ExportLowStockReportData(
            string filePhysicalPath,
            string fullSortText,
            string cultureID,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            int totalItems;
            StockReportBuilder builder = new StockReportBuilder();
            DataTable table = builder.GetLowStockReport( cultureID, out totalItems );
            DateTime now = DateTime.Now;
            // The Low and All exports use different prefixes, so both files can exist for the same
            // day.
            string filePathName =
                "Export/StockReport_Low_" +
                now.Month +
                "_" +
                now.Day +
                "_" +
                now.Year +
                ".csv";
            string fullPathFileName = filePhysicalPath + filePathName;

            WriteTableToCSVFile( table, fullPathFileName, fullSortText );

            if( table.Rows.Count == 0 )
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
