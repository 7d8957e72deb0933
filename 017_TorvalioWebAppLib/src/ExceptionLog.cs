/*
 * Builds a plain-text report for an exception and its chain of inner exceptions, then appends it
 * to a log file in the site's App_Data folder. Save runs the whole sequence. It writes a header
 * with the time and request URL, then details for each exception in the chain into one shared
 * StringBuilder, and finally hands the text to the file writer. Failures while writing the header,
 * reading the site name or writing the file are caught and ignored. Errors raised while writing
 * exception details are not caught here.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.Security;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;

namespace Torvalio.WebAppLib
{
    public class ExceptionLog
    {
        protected const int HttpResourceNotFoundErrorCode = 404;

        protected Exception _ex;
        protected StringBuilder _sb;

        #region Private

        private void SaveErrorLog()
        {
            // A new builder is made on every call, so calling Save twice logs two separate reports
            // instead of one report with the text repeated.
            _sb = new StringBuilder();

            // The header reads HttpContext.Current. If that fails, the report goes on without a
            // header.
            try
            {
                WriteExceptionHeader();
            }
            catch
            {
            }

            // Process each exeption
            Exception ex = _ex;
            while (ex != null)
            {
                // Example: an HttpUnhandledException wrapping an exception with no inner exception
                // logs only that inner exception, because the wrapper fails both tests. A lone
                // HttpUnhandledException is still logged, because it is the last in its chain.
                if (IsInformativeException( ex ) || IsLastException( ex ))
                {
                    WriteExceptionDetails( ex );
                }

                ex = ex.InnerException;
            }

            string siteName = "";

            try
            {
                siteName = DataAccessContext.Configurations.GetValue("SiteName");
            }
            catch
            {
            }

            string Subject = siteName + " error report";

            string str = _sb.ToString();

            WriteLogFile(str);
        }

        #endregion

        #region Protected

        protected void WriteExceptionHeader()
        {
            // Begin with an overview of the main exception
            string targStr = DateTime.Now.ToLongDateString() + ", at " +
                DateTime.Now.ToShortTimeString();

            _sb.Append( "Exception generated on " );
            _sb.Append( targStr );
            _sb.AppendLine();
            _sb.Append( "Page location: " );
            _sb.Append( HttpContext.Current.Request.RawUrl );
        }

        /// <summary>
        /// True only for an HttpException whose HTTP code is 404. WriteExceptionDetails uses this
        /// to leave out the stack trace for missing-page errors.
        /// </summary>
        protected bool IsHttpPageNotFound( Exception ex )
        {
            // 404, page not found
            return (ex is HttpException) && (((HttpException) ex).GetHttpCode() == HttpResourceNotFoundErrorCode);
        }

        protected void WriteExceptionDetails( Exception ex )
        {
            _sb.AppendLine();
            _sb.Append( "------------------------------" );

            if (ex is HttpException)
            {
                _sb.AppendLine();
                _sb.Append( "Http Code: " );
                _sb.Append((((HttpException) ex).GetHttpCode()));
            }

            _sb.AppendLine();
            _sb.Append( "Message: " );
            _sb.Append(ex.Message);
            _sb.AppendLine();
            _sb.Append( "Visitor IP address: " );
            _sb.Append( WebUtilities.GetVisitorIP() );
            _sb.AppendLine();
            _sb.Append( "Exception Type: " );
            _sb.Append(ex.GetType().ToString());
            _sb.AppendLine();
            _sb.Append( "nMethod: " );
            _sb.Append(ex.TargetSite);

            if (!IsHttpPageNotFound( ex ))
            {
                _sb.AppendLine();
                _sb.Append( "Stack Trace: " );
                _sb.AppendLine();
                _sb.Append( ex.StackTrace );
            }
        }

        protected bool IsInformativeException( Exception ex )
        {
            // This compares the exact type, so subclasses of HttpUnhandledException count as
            // informative.
            return ex.GetType() != typeof( HttpUnhandledException );
        }

        protected bool IsLastException( Exception ex )
        {
            return ex.InnerException == null;
        }

        #endregion

        #region Public



        public ExceptionLog( Exception ex )
        {
            _ex = ex;
        }

        public void Save()
        {
            SaveErrorLog();
        }
        #endregion

        private static void WriteLogFile(string text)
        {
            try
            {
                // Opens the file in append mode, so each report goes after earlier ones. The path
                // comes from mapping the app-relative App_Data folder through the current
                // request's server object.
                StreamWriter logFile = new StreamWriter(HttpContext.Current.Server.MapPath("~/App_Data/") + "log.txt", true);
                logFile.WriteLine("-------------------------");
                logFile.WriteLine(text);
                logFile.WriteLine("");
                logFile.Close();

            }
            catch (Exception)
            {
            }
        }
    }
}
