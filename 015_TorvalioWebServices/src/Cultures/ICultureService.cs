/*
 * WCF contract with one operation that lists all cultures and takes only the shared base
 * RequestMessage.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Cultures
{
    [ServiceContract( Name = "ICultureService" )]
    public interface ICultureService
    {
        [OperationContract]
        CultureListResponseMessage ListAllCultures( RequestMessage ListMessage );
    }
}
