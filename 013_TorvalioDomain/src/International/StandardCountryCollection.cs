using System.Collections.Generic;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.International
{
    /// <summary>
    /// The store's country list (enabled countries in SortOrder), read from the country repository
    /// once and then kept in memory for the whole application until ClearCache.
    /// </summary>
    public static class StandardCountryCollection
    {
        private static readonly object _lock = new object();
        private static IList<Country> _countries;

        /// <summary>
        /// Loaded on first use after start-up or after ClearCache.
        /// </summary>
        public static IList<Country> Countries
        {
            get
            {
                lock ( _lock )
                {
                    if ( _countries == null )
                        _countries = DataAccessContext.CountryRepository.GetAll( BoolFilter.ShowTrue, "SortOrder" );
                    return _countries;
                }
            }
        }

        /// <summary>
        /// Drops the kept list, so the next read sees countries changed in storage.
        /// </summary>
        public static void ClearCache()
        {
            lock ( _lock )
            {
                _countries = null;
            }
        }
    }
}
