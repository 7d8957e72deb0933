/*
 * Declares storage for countries keyed by country code: create, update, fetch by code or name,
 * delete one or all, and list by enabled filter with a sort key.
 */
using System.Collections.Generic;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICountryRepository
    {
        Country Create( Country country );
        Country Update( Country country );
        /// <summary>
        /// Overload that also receives a new country code, so the key itself can change on update.
        /// </summary>
        Country Update( Country country, string newCountryCode );
        Country GetOne( string countryCode );
        Country GetOneByName( string countryName );
        void Delete( string countryCode );
        IList<Country> GetAll( BoolFilter enabled, string sortBy );
        void DeleteAll();
    }
}
