/*
 * Reads email and content template files from the ContentTemplates folder under the application
 * root, plus the template list XML. The ReadTemplate overloads swallow read errors and report them
 * as false, while ReadAdminTemplate and GetTemplateList let them throw. The invoice template is
 * built from a stored order rather than from a file.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Torvalio;
using Torvalio.Shared.Utilities;
using Torvalio.Domain;
using Torvalio.Data;
using Torvalio.Domain.Orders;

namespace Torvalio.WebUI
{
    public static class EmailTemplates
    {
        public const string TemplateFolder = "ContentTemplates/";
        public const string NewsletterBodyFileName = "NewsletterBody_Html.txt";

        private static string GetPath(string fileName)
        {
            return HttpContext.Current.Server.MapPath("~/") + TemplateFolder + "/" + fileName;
        }

        private static string ReadFile(string fileName)
        {
            string s = string.Empty;            
            // Throws if the file is missing or unreadable; each caller decides whether to catch.
            using( StreamReader sr = File.OpenText( GetPath( fileName ) ) )
            {
                s = sr.ReadToEnd();
            }
            return s;
        }

        public static bool ReadTemplate(string subjectFileName, string bodyFileName, out string subject, out string body)
        {
            subject = string.Empty;
            body = string.Empty;
            try
            {
                subject = ReadFile( subjectFileName );
                body = ReadFile( bodyFileName );

                // Plain-text bodies get HTML line breaks. A body with no "<br" or "<p" in any case
                // has each newline replaced by <BR />, while a body already containing either is
                // left as is.
                if ( body.ToLower().IndexOf( "<br" ) == -1 && body.ToLower().IndexOf( "<p" ) == -1 )
                {
                    body = body.Replace( "\n", "<BR />" );
                }

                return true;
            }
            catch
            {
                // Any failure yields false; if only the body read failed, subject still holds the
                // subject file's text.
                return false;
            }
        }

        public static bool ReadTemplate(string fileName, out string data)
        {
            data = string.Empty;
            try
            {
                data = ReadFile( fileName );
                return true;
            }
            catch
            {
                return false;
            }
        }        

        public static string ReadAdminTemplate(string filename)
        {            
            return ReadFile( filename );
        }
        public static bool ReadDownloadTemplate(out string subject, out string body)
        {
            return ReadTemplate("DownloadFileLinksSubject.txt", "DownloadFileLinksBody.txt", out subject, out body);
        }

        public static string ReadInvoiceTemplate(string orderID, Culture culture, Currency currency)
        {
            OrderRepository repository = new OrderRepository();
            Order order = repository.GetOne( orderID );
            string res;
            // Loads the order by ID and fills its invoice text for the given culture and currency
            // through the out parameter.
            EmailTemplateTextVariable.ReplaceInvoiceText( order, culture, currency, out res );
            return res;
        }

        public static DataTable GetTemplateList()
        {
            DataSet ds = new DataSet();
            string path = HttpContext.Current.Server.MapPath("~/ContentTemplates/EmailTemplateList.xml");
            if ( File.Exists( path ) )
            {
                // Only the first table in the XML is returned; a missing file throws instead of
                // giving an empty list.
                ds.ReadXml( path );
            }
            else throw new Exception( "File Not Found : " + path );

            return ds.Tables[0];
        }
    }
}
