namespace Torvalio.Deluxe.Domain.QuickBooks
{
    /// <summary>
    /// How many records of one export step (a QBExportType name) QuickBooks took and refused.
    /// </summary>
    public class QuickBooksLogSummary
    {
        /// <summary>
        /// The ID is text and starts at "0". Both counts start at zero, so a step with no records
        /// reads as 0 taken and 0 refused.
        /// </summary>
        private string _qbLogID = "0";
        private string _qbExportType = string.Empty;
        private int _successCount = 0;
        private int _failureCount = 0;

        public string QBLogID
        {
            get { return _qbLogID; }
            set { _qbLogID = value; }
        }

        public string QBExportType
        {
            get { return _qbExportType; }
            set { _qbExportType = value; }
        }

        public int SuccessCount
        {
            get { return _successCount; }
            set { _successCount = value; }
        }

        public int FailureCount
        {
            get { return _failureCount; }
            set { _failureCount = value; }
        }
    }
}
