using System.Data;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.QuickBooks;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Paired with Torvalio.Data.QuickBooksLogRepository as its no-cache counterpart. Runs SQL
    /// against the QuickBooksLog, QuickBooksLogSummary and QuickBooksLogItem tables directly.
    /// </summary>
    public class QuickBooksLogRepositoryNoCache : IQuickBooksLogRepository
    {
        public QuickBooksLogRepositoryNoCache()
        {
        }

        #region Private Methods

        /// <summary>
        /// Replaces the log's stored summaries and items with the ones it holds, each taking the
        /// log's ID.
        /// </summary>
        private void SaveDetails( QuickBooksLog quickBooksLog )
        {
            // Deleting first makes the save a full replacement. Details removed from the log
            // disappear from the tables, and saving the same log twice does not duplicate rows.
            DataAccess.ExecuteNonQuery(
                "DELETE FROM QuickBooksLogSummary WHERE QBLogID = @QBLogID; ",
                DataAccess.CreateParameterString( quickBooksLog.QBLogID ) );
            DataAccess.ExecuteNonQuery(
                "DELETE FROM QuickBooksLogItem WHERE QBLogID = @QBLogID; ",
                DataAccess.CreateParameterString( quickBooksLog.QBLogID ) );

            // An empty collection leaves the log with no stored summaries. The same holds for
            // items below.
            foreach ( QuickBooksLogSummary summary in quickBooksLog.QuickBooksLogSummary )
            {
                // Each detail takes the log's ID before it is written. For a new log this is the
                // ID Save has just assigned.
                summary.QBLogID = quickBooksLog.QBLogID;
                DataAccess.ExecuteNonQuery(
                    "INSERT INTO QuickBooksLogSummary ( QBLogID, QBExportType, SuccessCount, FailureCount ) " +
                    "VALUES ( @QBLogID, @QBExportType, @SuccessCount, @FailureCount ); ",
                    DataAccess.CreateParameterString( summary.QBLogID ),
                    DataAccess.CreateParameterString( summary.QBExportType ),
                    DataAccess.CreateParameterInt32( summary.SuccessCount ),
                    DataAccess.CreateParameterInt32( summary.FailureCount ) );
            }

            foreach ( QuickBooksLogItem item in quickBooksLog.QuickBooksLogItem )
            {
                item.QBLogID = quickBooksLog.QBLogID;
                DataAccess.ExecuteNonQuery(
                    "INSERT INTO QuickBooksLogItem ( QBLogID, StatusCode, StatusSeverity, StatusMessage, QBExportType ) " +
                    "VALUES ( @QBLogID, @StatusCode, @StatusSeverity, @StatusMessage, @QBExportType ); ",
                    DataAccess.CreateParameterString( item.QBLogID ),
                    DataAccess.CreateParameterString( item.StatusCode ),
                    DataAccess.CreateParameterString( item.StatusSeverity ),
                    DataAccess.CreateParameterString( item.StatusMessage ),
                    DataAccess.CreateParameterString( item.QBExportType ) );
            }
        }

        #endregion

        #region IQuickBooksLogRepository

        /// <summary>
        /// Returns null, not an empty log, when no QuickBooksLog row has the ID. Summaries and
        /// items come from two further queries.
        /// </summary>
        public QuickBooksLog GetOne( string qbLogID )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT QBLogID, LogDate FROM QuickBooksLog WHERE QBLogID = @QBLogID; ",
                DataAccess.CreateParameterString( qbLogID ) );
            if ( table.Rows.Count == 0 )
                return null;

            QuickBooksLog quickBooksLog = new QuickBooksLog();
            quickBooksLog.QBLogID = table.Rows[0]["QBLogID"].ToString();
            quickBooksLog.LogDate = ConvertUtilities.ToDateTime( table.Rows[0]["LogDate"] );

            // Read back in the order they were written.
            table = DataAccess.ExecuteSelect(
                "SELECT QBExportType, SuccessCount, FailureCount FROM QuickBooksLogSummary " +
                "WHERE QBLogID = @QBLogID ORDER BY QBLogSummaryID; ",
                DataAccess.CreateParameterString( qbLogID ) );
            foreach ( DataRow row in table.Rows )
            {
                QuickBooksLogSummary summary = new QuickBooksLogSummary();
                summary.QBLogID = quickBooksLog.QBLogID;
                summary.QBExportType = row["QBExportType"].ToString();
                summary.SuccessCount = ConvertUtilities.ToInt32( row["SuccessCount"] );
                summary.FailureCount = ConvertUtilities.ToInt32( row["FailureCount"] );
                quickBooksLog.QuickBooksLogSummary.Add( summary );
            }

            table = DataAccess.ExecuteSelect(
                "SELECT StatusCode, StatusSeverity, StatusMessage, QBExportType FROM QuickBooksLogItem " +
                "WHERE QBLogID = @QBLogID ORDER BY QBLogItemID; ",
                DataAccess.CreateParameterString( qbLogID ) );
            foreach ( DataRow row in table.Rows )
            {
                QuickBooksLogItem item = new QuickBooksLogItem();
                item.QBLogID = quickBooksLog.QBLogID;
                item.StatusCode = row["StatusCode"].ToString();
                item.StatusSeverity = row["StatusSeverity"].ToString();
                item.StatusMessage = row["StatusMessage"].ToString();
                item.QBExportType = row["QBExportType"].ToString();
                quickBooksLog.QuickBooksLogItem.Add( item );
            }

            return quickBooksLog;
        }

        /// <summary>
        /// The log row, its summaries and its items are written in one transaction.
        /// </summary>
        public QuickBooksLog Save( QuickBooksLog quickBooksLog )
        {
            // Complete is reached only if every write succeeded. An exception skips it, so the
            // header and its details are not committed apart.
            using ( DataTransactionScope data = new DataTransactionScope() )
            {
                // "0" marks a log not yet stored. Any other ID is updated in place, and an ID with
                // no row updates nothing, though its details are still written.
                if ( quickBooksLog.QBLogID == "0" )
                {
                    // SELECT @@Identity in the same batch returns the new key.
                    quickBooksLog.QBLogID = DataAccess.ExecuteScalar(
                        "INSERT INTO QuickBooksLog ( LogDate ) VALUES ( @LogDate ); SELECT @@Identity; ",
                        DataAccess.CreateParameterDateTime( quickBooksLog.LogDate ) );
                }
                else
                {
                    DataAccess.ExecuteNonQuery(
                        "UPDATE QuickBooksLog SET LogDate = @LogDate WHERE QBLogID = @QBLogID; ",
                        DataAccess.CreateParameterDateTime( quickBooksLog.LogDate ),
                        DataAccess.CreateParameterString( quickBooksLog.QBLogID ) );
                }

                // Runs after the insert or update so every detail gets the assigned ID rather than
                // "0".
                SaveDetails( quickBooksLog );

                data.Complete();
            }

            // The same object is returned, now holding the assigned ID when it was new.
            return quickBooksLog;
        }

        #endregion
    }
}
