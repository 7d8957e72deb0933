/*
 * Lists currencies matching the caller's search filter for a valid session ticket. ListCurrencies
 * translates the wire filter into a domain SearchFilter, searches the repository within the
 * request's StartIndex and EndIndex, and converts each result with ConvertCurrencyToConstraints.
 * Any failure after authentication is logged and replaced by a fixed error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.WebAppLib;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Currencies
{
    public class CurrencyService : ICurrencyService
    {
        /// <summary>
        /// Copies all five CurrencyConstraints fields one to one, including ConversionRate as a
        /// double.
        /// </summary>
        private CurrencyConstraints ConvertCurrencyToConstraints(Currency currency)
        {
            CurrencyConstraints currencyconstraint = new CurrencyConstraints();
            currencyconstraint.ConversionRate = currency.ConversionRate;
            currencyconstraint.CurrencyCode = currency.CurrencyCode;
            currencyconstraint.CurrencySymbol = currency.CurrencySymbol;
            currencyconstraint.Enabled = currency.Enabled;
            currencyconstraint.Name = currency.Name;

            return currencyconstraint;
        }       
        public CurrencyListResponseMessage ListCurrencies(CurrencyListRequestMessage ListMessage)
        {
            CurrencyListResponseMessage responseMessage = new CurrencyListResponseMessage();

            // A failed ticket lookup returns before the try, with Currencies null and no log
            // entry.
            if (WcfSessionPool.GetSession(ListMessage.Ticket) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }
            

            try
            {
                // A null SearchFilter or a failed translation throws here, inside the try, and
                // surfaces as the currency error message.
                Torvalio.Base.Domain.SearchFilter searchFilter 
                    = SearchFilterUtilities.ConvertConstraintToSearchFilter(ListMessage.SearchFilter);

                int totalCount = 0;
                // Search 
                IList<Currency> currencies = DataAccessContext.CurrencyRepository.SearchCurrency(
                    "CurrencyCode",
                    searchFilter, ListMessage.SearchFilter.StartIndex,
                    ListMessage.SearchFilter.EndIndex, out totalCount);

                // Add currencies to response message.
                responseMessage.Currencies = new List<CurrencyConstraints>();
                // Currencies is assigned before the loop, so a mid-loop exception leaves a partial
                // list next to the error message.
                foreach (Currency currency in currencies)
                {
                    responseMessage.Currencies.Add(ConvertCurrencyToConstraints(currency));
                }
            }
            catch (Exception ex)
            {
                // Log the error
                WebUtilities.LogError(ex);
                responseMessage.ErrorMessage = "Error: Cannot get currencies from repository";
            }
            
            return responseMessage;
        }
        
    }
}
