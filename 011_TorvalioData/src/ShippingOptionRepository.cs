/*
 * Wraps ShippingOptionRepositoryNoCache with a read-through cache. Each read first asks _dataCache
 * for an entry keyed by a method signature plus the call's arguments. On a miss it calls the
 * uncached repository and stores the result under that same key. Each write (Save, Delete,
 * DeleteLocalesByCultureID) goes straight to the uncached repository and then clears the whole
 * repository cache, so later reads fetch fresh data. Lookups pass _cacheDependency, built over the
 * ShippingLocale, Shipping, ShippingOptionType and ShippingZone tables, while stores do not.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.Security;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ShippingOptionRepository : IShippingOptionRepository
    {
        /// <summary>
        /// Each signature constant names one cached read; GetValue and SetValue in a method must
        /// use the same constant and the same argument list, or entries are stored under a key that
        /// is never read back.
        /// </summary>
        private const string RepositoryName = "ShippingOptionRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string SearchShippingSignature = "SearchShipping";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetIDFromNameSignature = "GetIDFromName";
        private const string GetShippingSignature = "GetShipping";
        private const string GetAllByShippingZoneGroupIDSignature = "GetAllByShippingZoneGroupID";
        private const string GetShippingZoneSignature = "GetShippingZone";

        /// <summary>
        /// Created per instance under RepositoryName; ClearRepositoryCache on it drops every entry
        /// this repository stored.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
            new string[] { "ShippingLocale", "Shipping", "ShippingOptionType", "ShippingZone" } );

        public ShippingOptionRepository()
        {
        }

        /// <summary>
        /// Replaces the default dependency built in the field initializer, which still runs before
        /// this body.
        /// </summary>
        public ShippingOptionRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// All database work goes through this uncached instance; this class only adds caching
        /// around its calls.
        /// </summary>
        private ShippingOptionRepositoryNoCache _repository = new ShippingOptionRepositoryNoCache();

        #region IShippingOptionRepository Members

        public ShippingOption Save( ShippingOption shippingOption )
        {
            ShippingOption item = _repository.Save( shippingOption );
            // Cleared after the write rather than patched, because one saved option can change the
            // results of every cached query, including search pages and zone-group lists.
            _dataCache.ClearRepositoryCache();
            return item;
        }

        public void Delete( string shippingID )
        {
            _repository.Delete( shippingID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }


        public ShippingOption GetOne( Culture culture, string shippingID )
        {
            // Keyed by culture and ID, so one option is cached once per culture, each copy
            // carrying that culture's name.
            ShippingOption item = (ShippingOption) _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, shippingID );

            if (item == null)
            {
                item = _repository.GetOne( culture, shippingID );
                _dataCache.SetValue( GetOneSignature, item, culture.CultureID, shippingID );
            }

            return item;
        }

        public IList<ILocale> GetLocales( string shippingID )
        {
            IList<ILocale> locales =
                (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, shippingID );

            if (locales == null)
            {
                locales = _repository.GetLocales( shippingID );
                _dataCache.SetValue( GetLocalesSignature, locales, shippingID );
            }

            return locales;
        }

        public IList<ShippingOption> SearchShipping (
            Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The sort text and page bounds are part of the key, so each page of each sort order
            // is cached separately.
            Pair item = (Pair) _dataCache.GetValue( 
                SearchShippingSignature, _cacheDependency, culture.CultureID, sortBy, startIndex, endIndex );

            if ( item == null )
            {
                // The list and the total count are cached together in a Pair so a cache hit can
                // still fill the out parameter.
                item = new Pair();
                item.First = _repository.SearchShipping( culture, sortBy, startIndex, endIndex, out howManyItems );
                item.Second = howManyItems;

                _dataCache.SetValue( 
                    SearchShippingSignature, item, culture.CultureID, sortBy, startIndex, endIndex );
            }

            // Read back from the Pair on both paths; on a miss this reassigns the same count the
            // uncached call just produced.
            howManyItems = ConvertUtilities.ToInt32( item.Second );
            return (IList<ShippingOption>)item.First;
        }

        public string GetIDFromName( string name )
        {
            // A missing entry and an empty string both fall through to the database; the uncached
            // lookup returns "0" for an unknown name, and that "0" is then cached like a real ID.
            string returnValue = ConvertUtilities.ToString( _dataCache.GetValue( GetIDFromNameSignature, _cacheDependency, name ) );

            if (returnValue == null || string.IsNullOrEmpty( returnValue ))
            {
                returnValue = _repository.GetIDFromName( name );
                _dataCache.SetValue( GetIDFromNameSignature, returnValue, name );
            }

            return returnValue;
        }

        public IList<ShippingOption> GetShipping( Culture culture, BoolFilter isRealTimeShipping )
        {
            // The filter's ToString text is part of the key, so each filter setting gets its own
            // entry.
            IList<ShippingOption> item = (IList<ShippingOption>) _dataCache.GetValue(
                GetShippingSignature, _cacheDependency, culture.CultureID, isRealTimeShipping.ToString() );

            if (item == null)
            {
                item = _repository.GetShipping( culture, isRealTimeShipping );

                _dataCache.SetValue( 
                    GetShippingSignature, item, culture.CultureID, isRealTimeShipping.ToString() );
            }

            return item;
        }

        public IList<ShippingOption> GetAllByShippingZoneGroupID( Culture culture, string shippingZoneGroupID )
        {
            // Keyed by culture and zone group ID, so each group is cached once per culture.
            IList<ShippingOption> item = (IList<ShippingOption>)_dataCache.GetValue(
                GetAllByShippingZoneGroupIDSignature, _cacheDependency, culture.CultureID, 
                shippingZoneGroupID );

            if ( item == null )
            {
                item = _repository.GetAllByShippingZoneGroupID( culture, shippingZoneGroupID );

                _dataCache.SetValue(
                    GetAllByShippingZoneGroupIDSignature, item, culture.CultureID, shippingZoneGroupID );
            }

            return item;
        }

        public IList<ShippingZone> GetShippingZone( string shippingID )
        {
            // Keyed by shipping ID alone, since the zone lookup takes no culture.
            IList<ShippingZone> item = (IList<ShippingZone>)_dataCache.GetValue(
                GetShippingZoneSignature, _cacheDependency, shippingID );

            if (item == null)
            {
                item = _repository.GetShippingZone( shippingID );

                _dataCache.SetValue(
                    GetShippingZoneSignature, item, shippingID );
            }

            return item;
        }
        #endregion
    }
}
