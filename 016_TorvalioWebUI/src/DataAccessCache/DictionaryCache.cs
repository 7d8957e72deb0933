using System;
using System.Collections.Generic;
using System.Web;

namespace Torvalio.WebUI.DataAccessCache
{
    /// <summary>
    /// A dictionary held as one entry in the ASP.NET runtime cache under a fixed name; the whole
    /// dictionary can be evicted at any time and is then rebuilt empty.
    /// </summary>
    internal class DictionaryCache<TKey, TValue> : IDictionaryCache
    {
        private String _dictionaryName;

        private static readonly object _writeLock = new object();

        private Dictionary<TKey, TValue> DataCache
        {
            get
            {
                Dictionary<TKey, TValue> cache =
                    (Dictionary<TKey, TValue>)System.Web.HttpRuntime.Cache[_dictionaryName];

                // Recreated when missing or evicted, so reads never see null.
                if ( cache == null )
                {
                    cache = new Dictionary<TKey, TValue>();
                    System.Web.HttpRuntime.Cache[_dictionaryName] = cache;
                }

                return cache;
            }
            set
            {
                System.Web.HttpRuntime.Cache[_dictionaryName] = value;
            }
        }

        public DictionaryCache( String dictionaryName )
        {
            _dictionaryName = dictionaryName;
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue toReturn;

                // A missing key gives default(TValue), null for object values.
                DataCache.TryGetValue( key, out toReturn );

                return toReturn;
            }
            set
            {
                // Writes copy the dictionary and store the copy as a whole, so a reader going
                // through the old one is not changed under it. Writes and clears are serialized
                // so no entry is lost and a clear is not undone.
                lock ( _writeLock )
                {
                    Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>( DataCache );
                    dictionary[key] = value;

                    DataCache = dictionary;
                }
            }
        }

        public bool ContainsKey( TKey key )
        {
            return DataCache.ContainsKey( key );
        }

        /// <summary>
        /// Drops the whole dictionary; the next access starts an empty one.
        /// </summary>
        public void ClearCache()
        {
            lock ( _writeLock )
            {
                HttpRuntime.Cache.Remove( _dictionaryName );
            }
        }
    }

}
