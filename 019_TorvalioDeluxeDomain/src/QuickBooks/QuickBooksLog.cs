using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.QuickBooks
{
    /// <summary>
    /// The log of one QuickBooks export session: a summary per export step and an item per
    /// request that QuickBooks answered with an error status.
    /// </summary>
    public class QuickBooksLog
    {
        private string _qbLogID = "0";
        private DateTime _logDate = DateTime.Now;
        private IList<QuickBooksLogSummary> _quickBooksLogSummary = new List<QuickBooksLogSummary>();
        private IList<QuickBooksLogItem> _quickBooksLogItem = new List<QuickBooksLogItem>();

        /// <summary>
        /// "0" until the log is first saved.
        /// </summary>
        public string QBLogID
        {
            get { return _qbLogID; }
            set { _qbLogID = value; }
        }

        /// <summary>
        /// When the export session began.
        /// </summary>
        public DateTime LogDate
        {
            get { return _logDate; }
            set { _logDate = value; }
        }

        public IList<QuickBooksLogSummary> QuickBooksLogSummary
        {
            get { return _quickBooksLogSummary; }
            set { _quickBooksLogSummary = value; }
        }

        public IList<QuickBooksLogItem> QuickBooksLogItem
        {
            get { return _quickBooksLogItem; }
            set { _quickBooksLogItem = value; }
        }
    }
}
