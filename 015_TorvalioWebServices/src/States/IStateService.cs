/*
 * WCF contract with one operation that answers a state list request with a state list response.
 */
using System.ServiceModel;
using Torvalio.WebServices.States;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.States
{
    [ServiceContract( Name = "IStateService" )]
    public interface IStateService
    {
        [OperationContract]
        StateListResponseMessage ListStates( StateListRequestMessage ListMessage );
    }
}
