/*
 * WCF contract with one operation that takes the shared base RequestMessage and returns a country
 * list response.
 */
using System.ServiceModel;
using Torvalio.WebServices.Countries;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Countries
{
    [ServiceContract( Name = "ICountryService" )]
    public interface ICountryService
    {
        [OperationContract]
        CountryListResponseMessage ListCountries( RequestMessage ListMessage );
    }
}
