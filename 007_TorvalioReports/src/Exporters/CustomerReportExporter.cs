/*
 * Builds customer report CSV files and returns a relative download URL plus status text for the
 * caller to show. Each public export asks CustomerReportBuilder for a DataTable and derives a file
 * name under Export/ from the report kind and date range. It then passes everything to
 * CreateExportFile, which writes a header, one line per row and, for registration reports only, a
 * totals line. CreateExportFile stores the table in _table before GenerateFooter runs, because the
 * footer reads its rows from that field rather than from a parameter.
 */
using Torvalio.Shared.Utilities;
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class CustomerReportExporter
    {
        /// <summary>
        /// Set by CreateExportFile on every call and read by GenerateFooter, so the footer totals
        /// the table that is being written.
        /// </summary>
        private DataTable _table;

        public CustomerReportExporter()
        {
        }

        /// <summary>
        /// Header fields are quoted. The column set must match what GenerateDetail writes for the
        /// same type: two columns for UserRegistration and six for every other type.
        /// </summary>
        private string GenerateHeader( CustomerReportType customerReportType )
        {
            if( customerReportType == CustomerReportType.UserRegistration )
                return "\"Date/Time\",\"Register Customer\"";
            else
                return "\"UserName\",\"Register Date\",\"Total\",\"Number Of Order\",\"Average\",\"WholeSale Level\"";
        }

        /// <summary>
        /// Cells are written as their ToString text, joined by commas and not quoted. Any type
        /// other than UserRegistration is read with the six buyer columns, so its table must
        /// contain all of them or the DataRow indexer throws.
        /// </summary>
        private string GenerateDetail( DataRow row, CustomerReportType customerReportType )
        {
            if( customerReportType == CustomerReportType.UserRegistration )
            {
                string column1 = row[ "RegisterPeriod" ].ToString( );
                string column2 = row[ "RegisterCustomer" ].ToString( );
                return column1 + "," + column2;
            }
            else
            {
                string column1 = row[ "UserName" ].ToString( );
                string column2 = row[ "RegisterDate" ].ToString( );
                string column3 = row[ "Total" ].ToString( );
                string column4 = row[ "NumberOfOrder" ].ToString( );
                string column5 = row[ "Average" ].ToString( );
                string column6 = row[ "WholeSaleLevel" ].ToString( );
                return column1 + "," + column2 + "," + column3 + "," + column4 + "," + column5 + "," + column6;
            }
        }

        /// <summary>
        /// Adds RegisterCustomer across every row of _table; counts 3, 0 and 5 give the line
        /// "Total",8. It depends on CreateExportFile having set _table first.
        /// </summary>
        private string GenerateFooter()
        {
            int total = 0;

            foreach( DataRow row in _table.Rows )
            {
                total += ConvertUtilities.ToInt32( row[ "RegisterCustomer" ].ToString() );
            }

            return "\"Total\"," + total;
        }

        private string CreateExportFile(
            DataTable table, string filePhysicalPath, string filePathName, CustomerReportType customerReportType,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            // The two parts are joined by plain concatenation, so filePhysicalPath must end with a
            // path separator for the file to land inside its Export folder.
            string fullPathFileName = filePhysicalPath + filePathName;

            _table = table;

            if( table.Rows.Count > 0 )
            {
                // Append is false, so an earlier export with the same name is overwritten. Nothing
                // is created or touched when the table has no rows.
                StreamWriter file = new StreamWriter( fullPathFileName, false );
                file.WriteLine( GenerateHeader( customerReportType ) );

                foreach( DataRow row in table.Rows )
                {
                    string rowText = GenerateDetail( row, customerReportType );
                    file.WriteLine( rowText );
                }

                // Only the registration report gets a totals line; the buyer reports end after
                // their last row.
                if( customerReportType == CustomerReportType.UserRegistration )
                    file.WriteLine( GenerateFooter() );

                file.Dispose();
            }
            // An empty table returns an empty URL and empty link text, so a caller can test the
            // return value for an empty string to learn that no file was written.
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
                // Path.GetFileName drops the Export/ prefix and leaves only the .csv name for the
                // link caption.
                fileNameLinkText = Path.GetFileName( filePathName );
                return "../DownloadFile.aspx?FilePath=../" + filePathName;
            }
        }

        public string ExportCustomerReportData(
            CustomerReportType customerReportType,
            PeriodType period,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            CustomerReportBuilder builder = new CustomerReportBuilder();
            DataTable table = builder.GetCustomerReportData( period, startDate, endDate );
            // The period enum name comes first, and month and day are written without zero
            // padding, e.g. PerMonth Report_from_... . The same period and dates always give the
            // same name.
            string filePathName =
                "Export/" +
                period +
                " Report_from_" +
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
            return CreateExportFile( table, filePhysicalPath, filePathName, customerReportType, out message, out message1, out fileNameLinkText );
        }

        public string ExportCustomerReportData(
            CustomerReportType customerReportType,
            PeriodType period,
            string numDisplay,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            // Only the two Top buyer types get a sort; any other type sends an empty sortBy to the
            // builder.
            string sortBy = string.Empty;

            if( customerReportType == CustomerReportType.TopNumberOfProductBuyer )
            {
                sortBy = "NumberOfOrder DESC";
            }
            else if( customerReportType == CustomerReportType.TopProductTotalPriceBuyer )
            {
                sortBy = "Total DESC";
            }

            // numDisplay is passed on unchanged and also becomes part of the file name, so "10"
            // yields Customer_Top10_... .
            CustomerReportBuilder builder = new CustomerReportBuilder();
            DataTable table = builder.GetTopCustomerReportData(
                sortBy,
                period,
                customerReportType,
                numDisplay,
                startDate,
                endDate );

            // Substring(3) drops the enum name's "Top", which the file name already holds.
            string filePathName =
                "Export/" +
                "Customer_Top" +
                numDisplay +
                "_" +
                customerReportType.ToString().Substring( 3 ) +
                " Report_from_" +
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

            return CreateExportFile( table, filePhysicalPath, filePathName, customerReportType, out message, out message1, out fileNameLinkText );
        }
    }
}
