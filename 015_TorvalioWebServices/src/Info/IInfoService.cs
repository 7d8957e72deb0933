/*
 * WCF contract with one operation that returns an InfoMessage for the shared base RequestMessage.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Info
{
    [ServiceContract( Name = "IInfoService" )]
    public interface IInfoService
    {
        [OperationContract]
        InfoMessage GetInfo( RequestMessage request );
    }
}
