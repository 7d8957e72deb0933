/*
 * Declares the WCF service contract for commission payments, with one operation that takes a
 * commission payment list request and returns the matching list response.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.CommissionPayments;
#endregion

namespace Torvalio.WebServices.CommissionPayments
{
    [ServiceContract( Name = "ICommissionPaymentService" )]
    public interface ICommissionPaymentService
    {
        [OperationContract]
        CommissionPaymentListResponseMessage ListCommissionPayments( CommissionPaymentListRequestMessage ListMessage );
    }
}
