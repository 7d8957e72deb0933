/*
 * Puts a read-through cache in front of ManufacturerRepositoryNoCache. Each read first asks the
 * DataCache for a value keyed by a method signature plus the call's arguments. On a miss it loads
 * from the uncached repository and stores the result under the same key. Every write (save,
 * delete, locale delete, delete all, sort-order update) runs on the underlying repository first
 * and then clears the whole repository cache, so later reads reload. Paged and search reads cache
 * a Pair of list and total count, so the out count can be restored on a hit.
 */
#region using

using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class ManufacturerRepository : IManufacturerRepository
    {
        private const string RepositoryName = " ManufactureRepository";
        private DataCache _manufacturerDataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Default dependency for the parameterless constructor; the dependency names passed here
        /// go with every GetValue call.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new
        CacheDependencyUtility( new string[]
        {
            "ManufacturerLocale", "Manufacturer"
        } );

        private ManufacturerRepositoryNoCache _repository = new ManufacturerRepositoryNoCache();
        private const string GetLocalesSignature = "GetLocales";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByUrlNameSignature = "GetOneByUrlName";
        private const string GetManufacturerIDFromManufacturerNameSignature = "GetManufacturerIDFromManufacturerName";
        private const string GetAllSignature = "GetAll";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchManufacturerSignature = "SearchManufacturer";

        public ManufacturerRepository()
        {
        }

        /// <summary>
        /// Only the dependency is injectable; the DataCache and the uncached repository still come
        /// from the field initializers.
        /// </summary>
        public ManufacturerRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Manufacturer Save( Manufacturer manufacturer )
        {
            // The write happens before the cache is cleared, so entries cached before the change
            // are dropped. The clear takes no key, so it empties every manufacturer entry, not
            // just this one.
            Manufacturer manufacturerSave = _repository.Save( manufacturer );
            _manufacturerDataCache.ClearRepositoryCache();
            return manufacturerSave;
        }

        public void Delete( string manufacturerID )
        {
            _repository.Delete( manufacturerID );
            _manufacturerDataCache.ClearRepositoryCache();
        }

        public void DeleteLocales( string manufacturerID )
        {
            _repository.DeleteLocales( manufacturerID );
            _manufacturerDataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string manufacturerID )
        {
            // Key parts are the signature and manufacturerID, so each manufacturer's locales are
            // cached separately.
            IList<ILocale> locales = ( IList<ILocale> )_manufacturerDataCache.GetValue( GetLocalesSignature, _cacheDependency,
                manufacturerID );
            // A null from the cache means a miss. A null returned by the repository is stored too,
            // but it reads back as a miss, so that ID goes to the repository on every call.
            if (locales == null)
            {
                locales = _repository.GetLocales( manufacturerID );
                _manufacturerDataCache.SetValue( GetLocalesSignature, locales, manufacturerID );
            }
            return locales;
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();
            _manufacturerDataCache.ClearRepositoryCache();
        }

        public Manufacturer GetOne( Culture culture, string manufacturerID )
        {
            Manufacturer manufacturer = ( Manufacturer )_manufacturerDataCache.GetValue( GetOneSignature, _cacheDependency,
                culture.CultureID, manufacturerID );
            if (manufacturer == null)
            {
                manufacturer = _repository.GetOne( culture, manufacturerID );
                _manufacturerDataCache.SetValue( GetOneSignature, manufacturer, culture.CultureID, manufacturerID );
            }
            return manufacturer;
        }

        public string GetManufacturerIDFromManufacturerName( string manufacturerName )
        {
            string manufacturerID = ( string )_manufacturerDataCache.GetValue(
                GetManufacturerIDFromManufacturerNameSignature,
                    _cacheDependency, manufacturerName );
            // An empty string also counts as a miss. A name that resolves to an empty ID is
            // fetched again on every call.
            if (manufacturerID == string.Empty || manufacturerID == null)
            {
                manufacturerID = _repository.GetManufacturerIDFromManufacturerName( manufacturerName );
                _manufacturerDataCache.SetValue( GetManufacturerIDFromManufacturerNameSignature, manufacturerID, manufacturerName );
            }
            return manufacturerID;
        }

        public IList<Manufacturer> GetAll( Culture culture, BoolFilter isEnabled, string sortBy )
        {
            // Both GetAll overloads use GetAllSignature and differ only in the argument key parts.
            // This overload caches the bare list.
            IList<Manufacturer> manufacturers = ( IList<Manufacturer> )_manufacturerDataCache.GetValue( GetAllSignature,
                _cacheDependency, culture.CultureID, isEnabled, sortBy );

            if (manufacturers == null)
            {
                manufacturers = _repository.GetAll( culture, isEnabled, sortBy );

                _manufacturerDataCache.SetValue( GetAllSignature, manufacturers, culture.CultureID, isEnabled, sortBy );
            }

            return manufacturers;
        }

        public IList<Manufacturer> GetAll( Culture culture, string sortBy, BoolFilter isEnabled, int startIndex,
            int endIndex, out int howManyItems )
        {
            // Each page is cached separately by its startIndex and endIndex along with culture,
            // sort and filter.
            Pair manufacturers = ( Pair )_manufacturerDataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy,
                isEnabled, startIndex, endIndex );

            if ( manufacturers == null )
            {
                manufacturers = new Pair();
                manufacturers.First = _repository.GetAll( culture, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                // The repository's out parameter has already set howManyItems here; it is kept in
                // the Pair so a later hit can return it.
                manufacturers.Second = howManyItems;

                _manufacturerDataCache.SetValue( GetAllSignature, manufacturers, culture.CultureID, sortBy, isEnabled, startIndex,
                    endIndex );
            }

            // Runs on hit and miss alike, which also satisfies the out assignment on the hit path.
            // Example: a first call for items 0–9 with 42 matches caches Pair(list, 42); a repeat
            // call returns that list and sets howManyItems to 42.
            howManyItems = ConvertUtilities.ToInt32( manufacturers.Second );
            return ( IList<Manufacturer> )manufacturers.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Only the signature forms the key, so there is a single cached schema entry.
            IList<TableSchemaItem> items = ( IList<TableSchemaItem> )_manufacturerDataCache.GetValue( GetTableSchemaSignature,
                _cacheDependency );
            if (items == null)
            {
                items = _repository.GetTableSchema();
                _manufacturerDataCache.SetValue( GetTableSchemaSignature, items );
            }
            return items;
        }

		public IList<Manufacturer> SearchManufacturer( Culture culture, string sortBy, SearchFilter searchFilter,
			BoolFilter isActive, out int howManyItems )
		{
			// Same Pair pattern as paged GetAll, keyed by culture, sort order, search filter and
			// active flag.
			Pair manufacturers = ( Pair )_manufacturerDataCache.GetValue( SearchManufacturerSignature, _cacheDependency, culture.CultureID,
				sortBy, searchFilter, isActive );

			if ( manufacturers == null )
			{
				manufacturers = new Pair();
				manufacturers.First = _repository.SearchManufacturer( culture, sortBy, searchFilter, isActive,
					out howManyItems );
				manufacturers.Second = howManyItems;

				_manufacturerDataCache.SetValue( SearchManufacturerSignature, manufacturers, culture.CultureID, sortBy, searchFilter,
					isActive );
			}

			// As in paged GetAll, the count always comes from the Pair, whether it was just built
			// or read from the cache.
			howManyItems = ConvertUtilities.ToInt32( manufacturers.Second );
			return ( IList<Manufacturer> )manufacturers.First;
		}

	    public void UpdateSortOrder( string[] sortedManufacturerIDs )
	    {
	        // Cached lists reflect the old ordering, so the cache is cleared after the new order
	        // is saved.
	        _repository.UpdateSortOrder( sortedManufacturerIDs );
	        _manufacturerDataCache.ClearRepositoryCache();
	    }

        public Manufacturer GetOneByUrlName( Culture culture, string urlName )
        {
            // Keyed by culture and URL name, under its own signature.
            Manufacturer manufacturer = (Manufacturer)_manufacturerDataCache.GetValue( GetOneByUrlNameSignature, _cacheDependency,
                culture.CultureID, urlName );
            // A null result is cached but still reads back as a miss, so an unknown URL name
            // reaches the repository each time.
            if ( manufacturer == null )
            {
                manufacturer = _repository.GetOneByUrlName( culture, urlName );
                _manufacturerDataCache.SetValue( GetOneByUrlNameSignature, manufacturer, culture.CultureID, urlName );
            }
            return manufacturer;

        }
    }
}
