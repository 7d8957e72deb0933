/*
 * Declares the WCF service contract for affiliates, with one operation that takes an affiliate
 * list request and returns an affiliate list response.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.Affiliates;
#endregion

namespace Torvalio.WebServices.Affiliates
{
    [ServiceContract( Name = "IAffiliateService" )]
    public interface IAffiliateService
    {
        [OperationContract]
        AffiliateListResponseMessage ListAffiliates( AffiliateListRequestMessage ListMessage );
    }
}
