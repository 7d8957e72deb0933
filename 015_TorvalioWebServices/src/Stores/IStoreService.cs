/*
 * WCF contract with one operation that maps a store list request to a store list response.
 */
using System.ServiceModel;

namespace Torvalio.WebServices.Stores
{
	[ServiceContract( Name = "IStoreService" )]
	public interface IStoreService
	{
		[OperationContract]
		StoreListResponseMessage ListStores( StoreListRequestMessage ListMessage );
	}
}
