/*
 * Exports the shipping method usage report as a CSV file. ShippingReportBuilder returns one row
 * per shipping method for the period, each written as method, use count and percent under a quoted
 * header. The method then returns a relative download URL and status text. With no rows, no file
 * is written and the URL is empty.
 */
using Torvalio;
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class ShippingReportExporter
    {
        public ShippingReportExporter()
        {

        }

        private string GenerateHeader()
        {
            return "\"Shipping Method\",\"Use Count\",\"Percent\"";
        }

        private string GenerateDetail( DataRow row )
        {
            string column1 = row[ "ShippingMethod" ].ToString();
            string column2 = row[ "SumShippingMethod" ].ToString();
            // The cell is turned into text before formatting, so this is that text followed by "
            // %".
            string column3 = string.Format( "{0:n2} %", row[ "Percentage" ].ToString() );
            return column1 + "," + column2 + "," + column3;
        }

        public string ExportShippingReportData(
            PeriodType period,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            ShippingReportBuilder builder = new ShippingReportBuilder();
            DataTable table = builder.GetShippingReportData( period, startDate, endDate );
            // The name depends only on the unpadded start and end dates, so repeating the same
            // range overwrites the previous file.
            string filePathName =
                "Export/ShippingReport_from_" +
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
            // Joined by concatenation, so filePhysicalPath must end with a separator.
            string fullPathFileName = filePhysicalPath + filePathName;
            if( table.Rows.Count > 0 )
            {
                StreamWriter file = new StreamWriter( fullPathFileName, false );
                file.WriteLine( GenerateHeader() );

                foreach( DataRow row in table.Rows )
                {
                    string rowText = GenerateDetail( row );
                    file.WriteLine( rowText );
                }
                file.Dispose();
            }

            // Empty results return an empty URL; otherwise the link caption is the bare file name
            // and the URL carries the Export/ relative path.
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
