/*
 * Declares storage for RMA records. It covers save, fetch and delete by string ID, four SearchRma
 * overloads that differ in store, customer, status and index-range arguments, and schema lists for
 * RMAs and their history.
 */
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Returns;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IRmaRepository
    {
        Rma Save( Rma rma );
        Rma GetOne( string rmaID );
        void Delete( string rmaID );
        IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        /// <summary>
        /// Unlike the other three overloads, this one takes no startIndex or endIndex, only a store
        /// and customer pair.
        /// </summary>
        IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, string storeID, string customerID, out int howManyItems );
        IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, string storeID, Rma.RmaStatus status, out int howManyItems );
        IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, string storeID, string customerID, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
        IList<TableSchemaItem> GetRmaHistoryTableSchema(); // RMA HISTORY
    }
}
