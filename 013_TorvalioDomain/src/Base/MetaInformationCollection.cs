/*
 * A LocaleCollection variant for product meta information, where an entry is identified by culture
 * plus store rather than culture alone. Its loading goes through Product.GetMetaInformations
 * instead of the loader's GetLocales. Because Load is overridden, the inherited Count, Contains
 * and enumeration load through this path. Clone, Add, the string indexer and GetEnumerator are
 * hidden with new, so which version runs depends on the static type of the reference used.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Base
{
    /// <summary>
    /// T is limited to ProductMetaInformation, which carries the StoreID used in the second match
    /// key.
    /// </summary>
    [Serializable]
    public class MetaInformationCollection<T> : LocaleCollection<T> where T : ProductMetaInformation, new()
    {
        #region Private

        /// <summary>
        /// Reads through GetMetaInformations and matches on culture plus store. Members not
        /// redeclared here, such as Count and Contains, reach it through the overridden Load.
        /// </summary>
        private void LoadMissingLocaleFromRepository()
        {
            // The constructor only accepts a Product, so the loader field holds one here.
            Product product = ( Product ) _localeLoader;

            IList<ILocale> localeList = product.GetMetaInformations();

            foreach ( T item in localeList )
            {
                // Deduplicates on the culture and store pair. Example: culture "1" with store "2"
                // and culture "1" with store "3" are both kept.
                if ( SearchList( item.CultureID, item.StoreID ) == null )
                    InnerList.Add( item );
            }

            _loaded = true;
        }

        /// <summary>
        /// Returns the first entry matching both keys, or default(T) when none does.
        /// </summary>
        private T SearchList( string cultureID, string storeID )
        {
            foreach ( T item in InnerList )
            {
                if ( item.CultureID == cultureID && item.StoreID == storeID )
                    return item;
            }

            return default( T );
        }

        #endregion

        public MetaInformationCollection( Product localeLoader )
            : base( localeLoader )
        {
            _localeLoader = localeLoader;
        }

        /// <summary>
        /// Overrides the base method, so calls made through a LocaleCollection&lt;T&gt; reference
        /// load the meta information too.
        /// </summary>
        public override void Load()
        {
            if ( !_loaded )
                LoadMissingLocaleFromRepository();
        }

        /// <summary>
        /// Hides the base Clone, so a call through a LocaleCollection&lt;T&gt; reference yields a
        /// plain LocaleCollection&lt;T&gt;. This version deep-copies each entry and keeps the same
        /// Product.
        /// </summary>
        public new object Clone()
        {
            MetaInformationCollection<T> clone = new MetaInformationCollection<T>( ( Product ) _localeLoader );
            clone._loaded = _loaded;

            foreach ( T item in InnerList )
                clone.InnerList.Add( ( T ) item.Clone() );

            return clone;
        }

        /// <summary>
        /// Loads meta information first, then adds only when no entry has the same culture and
        /// store.
        /// </summary>
        public new void Add( T item )
        {
            if ( !_loaded )
                LoadMissingLocaleFromRepository();

            if ( SearchList( item.CultureID, item.StoreID ) == null )
                InnerList.Add( item );
        }

        /// <summary>
        /// The first search and GetNoLoad come from the base class and match on culture alone, so
        /// this returns the first entry for that culture whatever its store.
        /// </summary>
        public new T this[ string cultureID ]
        {
            get
            {
                T locale = SearchList( cultureID );
                if ( locale == null )
                {
                    if ( !_loaded )
                        LoadMissingLocaleFromRepository();

                    locale = GetNoLoad( cultureID );
                }
                return locale;
            }
        }

        new public IEnumerator<T> GetEnumerator()
        {
            Load();
            return InnerList.GetEnumerator();
        }
    }
}
