/*
 * Maps cart item IDs to the recurring IDs returned for them.
 */
using System.Collections.Specialized;

namespace Torvalio.Domain.Payments
{
    public class RecurringPaymentResult
    {
        private NameValueCollection _recurringIDCartItemIDMap = new NameValueCollection();

        public RecurringPaymentResult()
        {
        }

        public void AddRecurringID( string cartItemID, string recurringID )
        {
            _recurringIDCartItemIDMap.Add( cartItemID, recurringID );
        }

        public string GetRecurringIDByCartItemID( string cartItemID )
        {
            // Returns null for an unknown cart item. Adding the same ID twice makes this return
            // both recurring IDs joined by a comma.
            return _recurringIDCartItemIDMap[ cartItemID ];
        }
    }
}
