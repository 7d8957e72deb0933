/*
 * Returns every country in the repository to any caller holding a valid session ticket.
 * ListCountries checks the ticket, loads all countries through the repository and converts each
 * one with ConvertCountryToConstraints, a field-by-field copy into the wire type. The request
 * carries nothing beyond the base message, so every authenticated call gets the same list.
 * Repository or conversion errors are logged and turned into an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Countries
{
    public class CountryService : ICountryService
    {
        /// <summary>
        /// Copies all fifteen fields of CountryConstraints from the domain country. A field added
        /// to the wire type must also be assigned here, or it goes out with its default value.
        /// </summary>
        private CountryConstraints ConvertCountryToConstraints(Country country)
        {
            CountryConstraints countryconstraint = new CountryConstraints();
            countryconstraint.Capital = country.Capital;
            countryconstraint.CommonName = country.CommonName;
            countryconstraint.CountryCode = country.CountryCode;
            countryconstraint.CountryCode3 = country.CountryCode3;
            countryconstraint.CountryNumber = country.CountryNumber;
            countryconstraint.CountrySubType = country.CountrySubType;
            countryconstraint.CountryType = country.CountryType;
            countryconstraint.CurrencyCode = country.CurrencyCode;
            countryconstraint.CurrencyName = country.CurrencyName;
            countryconstraint.Enabled = country.Enabled;
            countryconstraint.FormalName = country.FormalName;
            countryconstraint.InternetCountryCode = country.InternetCountryCode;
            countryconstraint.SortOrder = country.SortOrder;
            countryconstraint.Sovereignty = country.Sovereignty;
            countryconstraint.TelephoneCode = country.TelephoneCode;

            return countryconstraint;
        }
		public CountryListResponseMessage ListCountries(RequestMessage ListMessage)
        {
            CountryListResponseMessage responseMessage = new CountryListResponseMessage();

            // A failed ticket lookup returns before the try, leaving Countries null and logging
            // nothing.
            if (WcfSessionPool.GetSession(ListMessage.Ticket) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }
            

            try
            {
                IList<Country> countries = DataAccessContext.CountryRepository.GetAll(
                    BoolFilter.ShowAll, "CountryCode");

                // The list is created before the loop, so a failure part-way through leaves the
                // countries converted so far plus the error message.
                responseMessage.Countries = new List<CountryConstraints>();

                foreach (Country country in countries)
                {
                    responseMessage.Countries.Add(ConvertCountryToConstraints(country));
                }


            }
            catch (Exception ex)
            {
                // Log the error
                WebUtilities.LogError(ex);
                responseMessage.ErrorMessage = "Error: Cannot get countries from repository";
            }
            
            return responseMessage;
        }
        
    }
}
