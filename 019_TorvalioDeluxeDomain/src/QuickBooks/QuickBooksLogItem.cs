namespace Torvalio.Deluxe.Domain.QuickBooks
{
    /// <summary>
    /// One request of an export step (a QBExportType name) that QuickBooks answered with an error
    /// status, as QuickBooks gave it.
    /// </summary>
    public class QuickBooksLogItem
    {
        private string _qbLogID = "0";
        private string _statusCode = string.Empty;
        private string _statusSeverity = string.Empty;
        private string _statusMessage = string.Empty;
        private string _qbExportType = string.Empty;

        public string QBLogID
        {
            get { return _qbLogID; }
            set { _qbLogID = value; }
        }

        public string StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }

        public string StatusSeverity
        {
            get { return _statusSeverity; }
            set { _statusSeverity = value; }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }

        public string QBExportType
        {
            get { return _qbExportType; }
            set { _qbExportType = value; }
        }
    }
}
