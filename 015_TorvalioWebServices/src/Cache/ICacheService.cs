/*
 * Declares the WCF service contract with one operation, ClearCache, which takes the base request
 * message and returns the base response message.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Cache;
#endregion

namespace Torvalio.WebServices.Cache
{
    [ServiceContract( Name = "ICacheService" )]
    public interface ICacheService
    {
        [OperationContract]
        ResponseMessage ClearCache( RequestMessage ClearMessage );
    }
}
