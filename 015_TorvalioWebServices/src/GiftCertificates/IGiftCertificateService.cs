/*
 * WCF contract with one operation that takes a gift-certificate list request and returns the
 * matching list response type.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.GiftCertificates
{
    [ServiceContract( Name = "IGiftCertificateService" )]
    public interface IGiftCertificateService
    {
        [OperationContract]
        GiftCertificateListResponseMessage ListGiftCertificates( GiftCertificateListRequestMessage ListMessage );
    }
}
