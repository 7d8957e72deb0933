/*
 * A per-culture list of locale objects that fills itself lazily. A lookup by culture ID scans the
 * in-memory list first. On a miss it asks the owning ILocaleLoader for the stored locales once,
 * adds only cultures not already held, and falls back to a blank entry. The _loaded flag records
 * that this single load has happened. Add, Count, Contains and enumeration consult it, so they
 * load before they act. Owners such as BlogCategory and Content read through the indexer, which
 * may load, and write through GetNoLoad, which never loads.
 */
using System;
using System.Collections;
using Torvalio.Domain.Base;
using System.Collections.Generic;

namespace Torvalio.Domain.Base
{
    /// <summary>
    /// Entries are keyed by the CultureID string. The new() constraint lets GetNoLoad create a
    /// blank entry for a culture nobody has stored yet.
    /// </summary>
    [Serializable]
    public class LocaleCollection<T> : IList<T>, ICloneable where T : ILocale, new()
    {
        /// <summary>
        /// Linear scan comparing CultureID with ==. It returns the first match or default(T), which
        /// is null for the class types used here, so on duplicates the earliest entry wins.
        /// </summary>
        protected T SearchList( string cultureID )
        {
            foreach ( T item in InnerList )
            {
                if ( item.CultureID == cultureID )
                    return item;
            }

            return default( T );
        }

        /// <summary>
        /// Adds only stored locales whose culture is not already present, so edits made in memory
        /// before the first load are kept over the stored copies. Example: the list holds an edited
        /// "1" and the loader returns "1" and "2"; only "2" is added. Setting _loaded stops later
        /// misses from querying again.
        /// </summary>
        private void LoadMissingLocaleFromRepository()
        {
            IList<ILocale> localeList = _localeLoader.GetLocales();

            foreach (T item in localeList)
            {
                if (SearchList(item.CultureID) == null)
                    InnerList.Add(item);
            }

            _loaded = true;
        }

        #region Private Fields

        /// <summary>
        /// False until the first repository pass. The public Loaded setter can also set it
        /// directly, for example to true so that no load happens.
        /// </summary>
        protected bool _loaded = false;
        protected IList<T> InnerList = new List<T>();
        /// <summary>
        /// Owner that supplies stored locales. Clones keep the same reference.
        /// </summary>
        protected ILocaleLoader _localeLoader;

        #endregion

        #region Constructor

        public LocaleCollection( ILocaleLoader localeLoader )
        {
            _localeLoader = localeLoader;
        }

        #endregion

        #region Public Properties

        public bool Loaded
        {
            get { return _loaded; }
            set { _loaded = value; }
        }
        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Forwards the culture's CultureID to the string indexer.
        /// </summary>
        public T this[ Culture culture ]
        {
            get { return this[ culture.CultureID ]; }
        }

        /// <summary>
        /// Never returns null, because the final GetNoLoad creates a blank entry when neither
        /// memory nor the repository has one. The repository is queried at most once per collection
        /// while _loaded stays true.
        /// </summary>
        public T this[ string cultureID ]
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

        public T GetNoLoad( Culture culture )
        {
            return GetNoLoad( culture.CultureID );
        }

        /// <summary>
        /// Does not touch the repository. A missing culture gets a new T with its CultureID set and
        /// is kept for later lookups. Culture "0" is the exception: each call for it returns a
        /// fresh unstored object, so values assigned to it are lost.
        /// </summary>
        public T GetNoLoad( string cultureID )
        {
            T locale = SearchList( cultureID );

            if ( locale == null )
            {
                locale = new T();
                locale.CultureID = cultureID;
                if ( cultureID != "0" ) // ID = 0 is not stored in database
                    InnerList.Add( locale );
            }

            return locale;
        }

        /// <summary>
        /// Loads first, so an entry already stored for the same culture takes precedence. A
        /// duplicate culture is ignored without error.
        /// </summary>
        public void Add( T item )
        {
            if ( !_loaded )
                LoadMissingLocaleFromRepository();

            if ( SearchList( item.CultureID ) == null )
                InnerList.Add( item );
        }

        /// <summary>
        /// Virtual so that a subclass can substitute its own loading for Count, Contains and
        /// enumeration.
        /// </summary>
        public virtual void Load()
        {
            if ( !_loaded )
                LoadMissingLocaleFromRepository();
        }

        /// <summary>
        /// Deep-copies each entry through its Clone and copies _loaded, so the copy does not reload
        /// unless the original had not loaded either. The loader is shared, and the result is
        /// always a plain LocaleCollection&lt;T&gt;.
        /// </summary>
        public object Clone()
        {
            LocaleCollection<T> clone = new LocaleCollection<T>(_localeLoader);
            clone._loaded = _loaded;

            foreach ( T item in InnerList )
                clone.InnerList.Add( (T) item.Clone() );

            return clone;
        }
        #endregion

        #region IList<T> Members

        public int IndexOf( T item )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        public void Insert( int index, T item )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        public void RemoveAt( int index )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        public T this[ int index ]
        {
            get
            {
                throw new Exception( "The method or operation is not implemented." );
            }
            set
            {
                throw new Exception( "The method or operation is not implemented." );
            }
        }

        /// <summary>
        /// Leaves _loaded unchanged. After clearing a loaded collection, lookups therefore produce
        /// blank entries instead of refetching stored ones.
        /// </summary>
        public void Clear()
        {
            InnerList.Clear();
        }

        /// <summary>
        /// Loads first, then tests with the list's default equality for T.
        /// </summary>
        public bool Contains( T item )
        {
            Load();
            return InnerList.Contains( item );
        }

        public void CopyTo( T[] array, int arrayIndex )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        /// <summary>
        /// Loads first, so the count includes stored cultures and not only the ones touched so far.
        /// </summary>
        public int Count
        {
            get
            {
                Load();
                return InnerList.Count;
            }
        }

        public bool IsReadOnly
        {
            get { throw new Exception( "The method or operation is not implemented." ); }
        }

        public bool Remove( T item )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        /// <summary>
        /// Loads before handing out the enumerator. Adding through this collection while
        /// enumerating changes the underlying List&lt;T&gt;.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            Load();
            return InnerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            Load();
            return InnerList.GetEnumerator();
        }

        #endregion

        #endregion
    }
}
