/*
 * WCF contract with one operation that answers a quantity-discount list request with the matching
 * list response.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.QuantityDiscounts
{
    [ServiceContract( Name = "IQuantityDiscountService" )]
    public interface IQuantityDiscountService
    {
        [OperationContract]
        QuantityDiscountListResponseMessage ListQuantityDiscounts( QuantityDiscountListRequestMessage ListMessage );
    }
}
