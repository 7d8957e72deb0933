/*
 * Declares storage for stores. A store ID can be resolved from a URL name or a store name, and
 * stores can be listed, searched or described by schema.
 */
using System.Collections.Generic;
using System.Collections;

using Torvalio.Base.Domain;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IStoreRepository
    {
        Store Save( Store store );
        void Delete( string storeID );

        Store GetOne( string storeID );
        IList<Store> SearchStore( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );

        IList<TableSchemaItem> GetTableSchema();
        string GetStoreIDByUrlName( string urlName );
        string GetStoreIDByStoreName( string storeName );
        IList<Store> GetAll( string sortBy );
    }
}
