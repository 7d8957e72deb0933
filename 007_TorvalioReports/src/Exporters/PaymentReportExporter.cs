/*
 * Exports the payment method usage report as a CSV file. PaymentReportBuilder supplies one row per
 * payment method for the chosen period. Each row becomes a line of method, use count and percent
 * under a quoted header, and the method returns a relative download URL with status text. When
 * there are no rows, no file is written and an empty URL comes back.
 */
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class PaymentReportExporter
    {
        public PaymentReportExporter()
        {

        }

        private string GenerateHeader()
        {
            return "\"Payment Method\",\"Use Count\",\"Percent\"";
        }

        private string GenerateDetail( DataRow row )
        {
            string column1 = row[ "PaymentMethod" ].ToString();
            string column2 = row[ "SumPaymentMethod" ].ToString();
            // Because the cell is turned into text before formatting, the result is that text
            // followed by " %".
            string column3 = string.Format( "{0:n2} %", row[ "Percentage" ].ToString() );
            return column1 + "," + column2 + "," + column3;
        }

        public string ExportPaymentReportData(
            PeriodType period,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            PaymentReportBuilder builder = new PaymentReportBuilder();
            DataTable table = builder.GetPaymentReportData( period, startDate, endDate );
            // The name depends only on the start and end dates, without zero padding, so exporting
            // the same range again overwrites the earlier file.
            string filePathName =
                "Export/PaymentReport_from_" +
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
            // The path and name are joined by concatenation, so filePhysicalPath needs a trailing
            // separator.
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

            // The empty case returns an empty URL. Otherwise the link text is the bare file name,
            // and the URL points at the download page with the Export/ relative path.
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
