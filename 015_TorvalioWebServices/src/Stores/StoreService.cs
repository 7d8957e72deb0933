/*
 * Lists stores for web-service clients through a paged, filtered repository search. ListStores
 * validates the session ticket, then converts the request's filter constraints with
 * SearchFilterUtilities. It queries the store repository sorted by StoreID and copies each result
 * into a StoreConstraints. Failures surface as ErrorMessage text in the reply instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Torvalio.Domain;
using Torvalio.Domain.Stores;
using Torvalio.WebAppLib;
using Torvalio.Base.Domain;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Stores
{
    public class StoreService : IStoreService
    {
        private StoreConstraints ConvertStoreToConstraints( Store store )
        {
            StoreConstraints stroreConst = new StoreConstraints();
            stroreConst.IsEnabled = store.IsEnabled;
            stroreConst.StoreID = store.StoreID;
            stroreConst.StoreName = store.StoreName;
            stroreConst.UrlName = store.UrlName;

            return stroreConst;
        }

        public StoreListResponseMessage ListStores( StoreListRequestMessage ListMessage )
        {
            StoreListResponseMessage reply = new StoreListResponseMessage();

            // Failed authentication returns at once, leaving Stores null.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                reply.ErrorMessage = "Error: Authentication is failed.";
                return reply;
            }

            try
            {
                // A null SearchFilter in the request throws here, and the catch below reports it
                // as a repository error.
                SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );

                int matching = 0;
                // StartIndex and EndIndex select the page of results. The total count written to
                // matching is not passed back to the client.
                IList<Store> stores = DataAccessContext.StoreRepository.SearchStore( "StoreID", searchFilter, ListMessage.SearchFilter.StartIndex, ListMessage.SearchFilter.EndIndex, out matching );
                reply.Stores = new List<StoreConstraints>();
                foreach ( Store store in stores )
                {
                    reply.Stores.Add( ConvertStoreToConstraints( store ) );
                }
            }
            catch ( Exception e )
            {
                // If the loop fails partway, Stores stays partly filled alongside the error
                // message.
                WebUtilities.LogError( e );
                reply.ErrorMessage = "Error: Cannot get stores from repository";
            }

            return reply;
        }
    }
}
