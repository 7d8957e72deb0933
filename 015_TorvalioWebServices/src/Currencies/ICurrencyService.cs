/*
 * WCF contract with one operation that maps a currency list request to a currency list response.
 */
using System.ServiceModel;

namespace Torvalio.WebServices.Currencies
{
    [ServiceContract( Name = "ICurrencyService" )]
    public interface ICurrencyService
    {
        [OperationContract]
        CurrencyListResponseMessage ListCurrencies( CurrencyListRequestMessage ListMessage );
    }
}
