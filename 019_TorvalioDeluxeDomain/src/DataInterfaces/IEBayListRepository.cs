using System.Collections.Generic;
using Torvalio.Deluxe.Domain.EBay;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IEBayListRepository
    {
        /// <summary>
        /// Inserts the listing when its ListID is "0", otherwise updates it, and writes its
        /// EBayListOrders as its order links.
        /// </summary>
        EBayList Save( EBayList eBayList );

        /// <summary>
        /// The listings with this eBay item number, each with its order links.
        /// </summary>
        IList<EBayList> GetEBayListByItemNumber( string itemNumber );

        /// <summary>
        /// The listing-order links made from this eBay order ID.
        /// </summary>
        IList<EBayListOrder> GetEBayListOrderByID( string eBayOrderID );
    }
}
