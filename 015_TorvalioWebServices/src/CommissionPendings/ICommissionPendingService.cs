/*
 * Declares the WCF service contract for pending commissions, with one operation that takes a
 * commission pending list request and returns the matching list response.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.CommissionPendings;
#endregion

namespace Torvalio.WebServices.CommissionPendings
{
    [ServiceContract( Name = "ICommissionPendingService" )]
    public interface ICommissionPendingService
    {
        [OperationContract]
        CommissionPendingListResponseMessage ListCommissionPendings( CommissionPendingListRequestMessage ListMessage );
    }
}
