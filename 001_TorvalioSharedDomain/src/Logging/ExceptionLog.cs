/*
 * Writes a text entry for an exception to a daily log file. Save builds the entry in a
 * StringBuilder. It starts with a header holding the timestamp and the request URL, then adds a
 * details block for each exception in the inner-exception chain. A bare HttpUnhandledException
 * wrapper is skipped unless it is the innermost exception. The entry is then appended through
 * IFileManager to a file named after the date. The timestamp is fixed at construction, so the same
 * value names the file and fills the header. Request data falls back to "N/A" when there is no
 * current request, and failures while writing the file are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Torvalio.Shared.Domain.SystemServices;
using System.Web;
using System.IO;

namespace Torvalio.Shared.Domain.Logging
{
    public class ExceptionLog
    {
        private const int HttpResourceNotFoundErrorCode = 404;
        public const string LogFilePath = "~/App_Data/Logs/";

        private Exception _ex;
        private IFileManager _fileManager;
        private DateTime _dateTime;
        private StringBuilder _sb;

        private void SaveErrorLog()
        {
            // Rebuilt on each call, so calling Save twice writes two separate entries rather than
            // one growing text.
            _sb = new StringBuilder();
            WriteExceptionHeader();

            Exception exception = _ex;
            while (exception != null)
            {
                // Example: an HttpUnhandledException wrapping a NullReferenceException writes only
                // the NullReferenceException block. A lone HttpUnhandledException with no inner
                // exception is still written, because it is the last one.
                if (IsInformativeException( exception ) || IsLastException( exception ))
                {
                    WriteExceptionDetails( exception );
                }
                exception = exception.InnerException;
            }

            string logText = _sb.ToString();
            WriteLogFile( logText );
        }

        private string GetLogFilename()
        {
            // Month and day are zero-padded, so month 3, day 7 gives "...log_<year>-03-07.txt".
            // ExceptionLogPurger parses this "log_" plus year-month-day shape to decide expiry.
            return String.Format( "{0}log_{1}-{2:00}-{3:00}.txt", LogFilePath, _dateTime.Year, _dateTime.Month, _dateTime.Day );
        }

        private void WriteLogFile( string text )
        {
            TextWriter writer = null;

            try
            {
                string fileName = GetLogFilename();

                // Append mode makes every entry from the same day land in one file, each preceded
                // by a dashed separator line.
                writer = _fileManager.CreateTextWriter( fileName, true );
                writer.WriteLine( "-------------------------" );
                writer.WriteLine( text );
                writer.WriteLine( "" );
            }
            catch
            {
            }
            finally
            {
                // The writer stays null if CreateTextWriter threw. Otherwise it is closed even
                // when a WriteLine fails.
                if (writer != null)
                    writer.Close();
            }
        }

        private void WriteExceptionHeader()
        {
            string date = _dateTime.ToLongDateString() + ", at " + _dateTime.ToShortTimeString();

            _sb.Append( "Exception generated on " );
            _sb.Append( date );
            _sb.AppendLine();

            _sb.Append( "Page location: " );
            string pageLocation;
            try
            {
                // HttpContext.Current is null outside a request, so the resulting
                // NullReferenceException lands in the catch and gives "N/A".
                pageLocation = HttpContext.Current.Request.RawUrl;
            }
            catch
            {
                pageLocation = "N/A";
            }
            _sb.Append( pageLocation );
        }

        private bool IsHttpPageNotFound( Exception ex )
        {
            return ex is HttpException && ((HttpException) ex).GetHttpCode() == HttpResourceNotFoundErrorCode;
        }

        private static string GetVisitorIP()
        {
            try
            {
                // The forwarded-for header is preferred over REMOTE_ADDR. REMOTE_ADDR is used only
                // when the header is missing or empty.
                string ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (string.IsNullOrEmpty( ip ))
                    ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                return ip;
            }
            catch
            {
                return "N/A";
            }
        }
        private void WriteExceptionDetails( Exception ex )
        {
            _sb.AppendLine();
            _sb.Append( "------------------------------" );

            if (ex is HttpException)
            {
                _sb.AppendLine();
                _sb.Append( "Http Code: " );
                _sb.Append( ((HttpException) ex).GetHttpCode() );
            }

            _sb.AppendLine();
            _sb.Append( "Message: " );
            _sb.Append( ex.Message );

            _sb.AppendLine();
            _sb.Append( "Visitor IP address: " );
            _sb.Append( GetVisitorIP() );

            _sb.AppendLine();
            _sb.Append( "Exception Type: " );
            _sb.Append( ex.GetType().ToString() );

            _sb.AppendLine();
            _sb.Append( "Method: " );
            _sb.Append( ex.TargetSite );

            // 404 errors get no stack trace, which keeps entries for missing pages short.
            if (!IsHttpPageNotFound( ex ))
            {
                _sb.AppendLine();
                _sb.Append( "Stack Trace: " );
                _sb.AppendLine();

                _sb.Append( ex.StackTrace );
            }
        }

        private bool IsInformativeException( Exception ex )
        {
            // Compares the exact type, so a subclass of HttpUnhandledException still counts as
            // informative.
            return (ex.GetType() != typeof( HttpUnhandledException ));
        }

        private bool IsLastException( Exception ex )
        {
            return (ex.InnerException == null);
        }

        #region Public

        public ExceptionLog( Exception ex, IFileManager fileManager )
        {
            _ex = ex;
            _fileManager = fileManager;
            _dateTime = DateTime.Now;
        }

        /// <summary>
        /// Taking the time as a parameter fixes both the file name and the header text for a given
        /// call.
        /// </summary>
        public ExceptionLog( Exception ex, IFileManager fileManager, DateTime dateTime )
        {
            _ex = ex;
            _fileManager = fileManager;
            _dateTime = dateTime;
        }

        public void Save()
        {
            SaveErrorLog();
        }

        #endregion
    }
}
