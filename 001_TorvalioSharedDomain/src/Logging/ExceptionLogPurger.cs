/*
 * Deletes exception log files whose date, read from the "log_" year-month-day file name, is at
 * least 10 days before today. A static last-purge time, shared by every instance, throttles
 * PurgeExpiredLogs to one pass per MinimumPurgeInterval (4 hours by default). That time is
 * recorded before searching, so a failing pass is not retried until the next interval. Names that
 * do not parse as three nonzero parts forming a valid date are left alone, and any exception is
 * swallowed.
 */
using System;
using Torvalio.Shared.Domain.SystemServices;
using System.IO;
using Torvalio.Shared.Utilities;
using System.Globalization;

namespace Torvalio.Shared.Domain.Logging
{
    public class ExceptionLogPurger
    {
        /// <summary>
        /// Static and settable through MinimumPurgeInterval, so changing it affects every purger in
        /// the process.
        /// </summary>
        private static TimeSpan _minimumPurgeInterval = TimeSpan.FromHours( 4 );
        private static DateTime? _lastPurgeTime = null;

        private const int ExpiredLogDays = 10;
        private const int FileNamePrefixLength = 4;
        private const int MinimumPurgeIntervalHours = 4;
        /// <summary>
        /// A fixed en-US culture makes the month/day/year text built in IsValidFileName parse the
        /// same whatever the server culture is.
        /// </summary>
        private static CultureInfo _usCultureInfo = CultureInfo.GetCultureInfo( "en-US" );

        private IFileManager _fileManager;

        private bool IsExpired( string filePath )
        {
            string fileName = Path.GetFileNameWithoutExtension( filePath );

            Assume.IsTrue( fileName.ToLower().StartsWith( "log_" ) );

            // The date check comes first so that GetDateFromFileName never builds a DateTime from
            // out-of-range parts.
            if (!IsValidFileName( fileName ))
                return false;

            // Compared against today at midnight. A log dated day D is deleted once D plus 10 days
            // is on or before today, so a log from the 1st goes from the 11th onward.
            return (GetDateFromFileName( fileName ).AddDays( ExpiredLogDays ) <= GetCurrentDateNoTime());
        }

        private bool IsValidFileName( string fileName )
        {
            string[] elements = GetDateElementArray( fileName );

            if (elements.Length != 3)
                return false;

            // A part that converts to 0 rejects the name before the date parse is tried.
            foreach (string element in elements)
                if (ConvertUtilities.ToInt32( element ) == 0)
                    return false;

            // Reorders the year-month-day parts into month/day/year for the en-US parse. This
            // rejects, for example, month 13 or a 31st in a 30-day month.
            string dateText = String.Format( "{0}/{1}/{2}", elements[1], elements[2], elements[0] );
            DateTime resultTime;

            return DateTime.TryParse(
                 dateText, _usCultureInfo.DateTimeFormat, DateTimeStyles.None, out resultTime );
        }

        private string[] GetDateElementArray( string fileName )
        {
            // Drops the four-character "log_" prefix and splits on '-'. The search pattern
            // "log_*.txt" is what ensures that prefix is there.
            return fileName.Substring( FileNamePrefixLength ).Split( '-' );
        }

        private DateTime GetCurrentDateNoTime()
        {
            DateTime dateTime = DateTime.Now;

            return new DateTime( dateTime.Year, dateTime.Month, dateTime.Day );
        }

        private DateTime GetDateFromFileName( string fileName )
        {
            string[] elements = GetDateElementArray( fileName );

            return new DateTime(
                ConvertUtilities.ToInt32( elements[0] ),
                ConvertUtilities.ToInt32( elements[1] ),
                ConvertUtilities.ToInt32( elements[2] )
                );
        }

        private bool IsIntervalReached()
        {
            // Null after process start or ResetLastPurgeTime, so the first call always purges.
            if (_lastPurgeTime == null)
                return true;
            return (_lastPurgeTime.Value.Add( MinimumPurgeInterval ) <= DateTime.Now);
        }

        private void SetLastPurgeTime()
        {
            _lastPurgeTime = DateTime.Now;
        }

        #region Public

        public ExceptionLogPurger( IFileManager fileManager )
        {
            _fileManager = fileManager;
        }

        public static TimeSpan MinimumPurgeInterval
        {
            get { return _minimumPurgeInterval; }
            set { _minimumPurgeInterval = value; }
        }

        public static void ResetLastPurgeTime()
        {
            _lastPurgeTime = null;
        }


        public void PurgeExpiredLogs()
        {
            try
            {
                if (!IsIntervalReached())
                    return;

                // Recorded before any file work, so an exception in the search or a delete still
                // starts a full interval wait.
                SetLastPurgeTime();
                string[] logFiles = _fileManager.SearchFiles(
                    ExceptionLog.LogFilePath,
                    "log_*.txt"
                    );

                // A Delete that throws ends the loop at that file. The rest wait for the next pass
                // once the interval allows it.
                foreach (string file in logFiles)
                {
                    if (IsExpired( file ))
                        _fileManager.Delete( file );
                }
            }
            catch {}
        }

        #endregion
    }

}
