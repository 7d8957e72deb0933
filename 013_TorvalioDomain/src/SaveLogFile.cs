/*
 * Writes an exception to the log store only after installation has completed. Expired logs are
 * purged first, then the new entry is saved.
 */
using System;
using Torvalio.Shared.Domain.Logging;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.SystemServices;

namespace Torvalio.Domain
{
    public class SaveLogFile
    {
        public static void SaveLog( Exception e )
        {
            if ( DataAccessContext.ApplicationSettings.InstallCompleted )
            {
                // Each call builds its own FileManager for the purger and another for the log.
                ExceptionLogPurger exceptionLogPurger = new ExceptionLogPurger( new FileManager() );
                exceptionLogPurger.PurgeExpiredLogs();

                ExceptionLog exceptionLog = new ExceptionLog( e, new FileManager() );
                exceptionLog.Save();
            }
        }
    }
}
