/*
 * Defines storage for RecurringProfile records keyed by string ID, plus two lookups that map a
 * reference ID to either a profile ID or an order item ID.
 */
using Torvalio.Domain.Orders;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{    
    public interface IRecurringProfileRepository
    {
        RecurringProfile Save( RecurringProfile recurringProfile );
        RecurringProfile GetOne( string recurringID );
        string GetOrderItemIDByReferenceID( string referenceID );

        void Delete( string recurringID );
        string GetRecurringIDFromReferenceID( string referenceID );
    }
}
