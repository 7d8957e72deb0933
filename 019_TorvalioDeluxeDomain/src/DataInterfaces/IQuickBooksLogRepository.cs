using Torvalio.Deluxe.Domain.QuickBooks;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IQuickBooksLogRepository
    {
        /// <summary>
        /// The log with its summaries and items; null when no log has this ID.
        /// </summary>
        QuickBooksLog GetOne( string qbLogID );

        /// <summary>
        /// Inserts the log when its QBLogID is "0", otherwise updates it, and writes its
        /// summaries and items as they are held now.
        /// </summary>
        QuickBooksLog Save( QuickBooksLog quickBooksLog );
    }
}
