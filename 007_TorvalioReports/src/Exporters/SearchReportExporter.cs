/*
 * Exports the most-searched keywords as a CSV file. ExportSearchReportData asks
 * SearchReportBuilder for keyword rows sorted by total searches in descending order and capped at
 * numDisplay. It writes a quoted header and one line per keyword. It returns a relative download
 * URL with status text, or an empty string when nothing matched.
 */
using System.Data;
using System.IO;
using System;

namespace Torvalio.Reports.Exporters
{
    public class SearchReportExporter
    {
        public SearchReportExporter()
        {

        }

        private string GenerateHeader()
        {
            return "\"Keyword\",\"Found\",\"Not Found\",\"Total\",\"Percentage\"";
        }

        private string GenerateDetail( DataRow row )
        {
            string column1 = row[ "Keyword" ].ToString();
            string column2 = row[ "Found" ].ToString();
            string column3 = row[ "NotFound" ].ToString();
            string column4 = row[ "Total" ].ToString();
            // The cell is turned into text before formatting, so this is that text followed by "
            // %".
            string column5 = string.Format( "{0:n2} %", row[ "Percentage" ].ToString() );
            return column1 + "," + column2 + "," + column3 + "," + column4 + "," + column5;
        }

        public string ExportSearchReportData(
            PeriodType period,
            string numDisplay,
            string filePhysicalPath,
            DateTime startDate,
            DateTime endDate,
            out string message,
            out string message1,
            out string fileNameLinkText )
        {
            // SearchReportBuilder maps "Total DESC" to ORDER BY COUNT(Keyword) DESC, so the
            // most-searched keyword comes first before the numDisplay cap shortens the list.
            string sortBy = "Total DESC";

            SearchReportBuilder builder = new SearchReportBuilder();
            DataTable table = builder.GetSearchReportData(
                sortBy,
                numDisplay,
                period,
                startDate,
                endDate );
            // numDisplay is part of the name, e.g. Search_Top10_Report_..., so a different cap
            // over the same dates writes a separate file.
            string filePathName =
                "Export/Search_Top" +
                numDisplay +
                "_Report_" +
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
            
            // This checks the same row count as the write block above, so a non-empty URL is
            // returned only when this call wrote the file.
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
