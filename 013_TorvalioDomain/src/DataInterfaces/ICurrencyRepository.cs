/*
 * Declares storage for currencies keyed by currency code, with lookup by name, listing by enabled
 * filter, paged search and table schema.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICurrencyRepository
    {
        /// <summary>
        /// The only save method here takes a new currency code beside the Currency, so one call
        /// covers a change of key.
        /// </summary>
        Currency Save( Currency currency, string newCurrencyCode );
        Currency GetOne( string currencyCode );
        void Delete( string currencyCode );
        string GetCodeByName( string Name );
        IList<Currency> GetByEnabled( BoolFilter enabled );
        IList<TableSchemaItem> GetTableSchema();
        IList<Currency> SearchCurrency( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
