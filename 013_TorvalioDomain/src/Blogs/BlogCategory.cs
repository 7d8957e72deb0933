/*
 * A blog category whose language-independent fields (ID, URL name, enabled flag, sort order) sit
 * on the object. Its per-culture name, description and meta text live in a LocaleCollection for
 * which the category is its own loader. The Name-style properties read through the collection's
 * indexer, which may query the repository once. They write through GetNoLoad, which never does.
 * When loading does happen, it fetches by the category's current BlogCategoryID and keeps any
 * culture already edited in memory.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;
using Torvalio.Domain;

namespace Torvalio.Domain.Blogs
{
    public class BlogCategory : ILocaleLoader, ICloneable
    {
        #region Private Fields

        /// <summary>
        /// Culture used by Name, Description, MetaKeyword and MetaDescription.
        /// </summary>
        private Culture _defaultCulture;
        /// <summary>
        /// Constructed with this object as loader, so GetLocales runs only when the collection
        /// first needs stored data.
        /// </summary>
        private LocaleCollection<BlogCategoryLocale> _locales;

        private string _blogCategoryID = "0";
        private string _urlName = string.Empty;
        private bool _isEnabled = true;
        private int _sortOrder = 0;

        #endregion

        #region Constructor

        public BlogCategory( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<BlogCategoryLocale>( this );
        }

        /// <summary>
        /// Uses a new Culture in place of a supplied one. Its CultureID is whatever Culture's
        /// default is.
        /// </summary>
        public BlogCategory()
        {
            _defaultCulture = new Culture();
            _locales = new LocaleCollection<BlogCategoryLocale>( this );
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Always the shared NullBlogCategory instance.
        /// </summary>
        public static BlogCategory Null
        {
            get { return NullBlogCategory.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string BlogCategoryID
        {
            get { return _blogCategoryID; }
            set { _blogCategoryID = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        /// <summary>
        /// No setter. Only Clone replaces the collection.
        /// </summary>
        public LocaleCollection<BlogCategoryLocale> Locales
        {
            get { return _locales; }
        }
        #endregion

        #region Public Methods

        #region Locale Properties

        /// <summary>
        /// Reading on a category never loaded queries the repository with the current
        /// BlogCategoryID (still "0" for a new category), then falls back to a blank entry. Writing
        /// does not query, and a later load keeps the written entry because existing cultures are
        /// not overwritten.
        /// </summary>
        public string Name
        {
            get { return Locales[DefaultCulture].Name; }
            set { Locales.GetNoLoad( DefaultCulture ).Name = value; }
        }

        public string Description
        {
            get { return Locales[DefaultCulture].Description; }
            set { Locales.GetNoLoad( DefaultCulture ).Description = value; }
        }

        public string MetaKeyword
        {
            get { return Locales[DefaultCulture].MetaKeyword; }
            set { Locales.GetNoLoad( DefaultCulture ).MetaKeyword = value; }
        }

        public string MetaDescription
        {
            get { return Locales[DefaultCulture].MetaDescription; }
            set { Locales.GetNoLoad( DefaultCulture ).MetaDescription = value; }
        }

        #endregion

        #endregion
        #region ICloneable Members
        /// <summary>
        /// Replaces the shared collection with a deep copy, so locale edits on the clone stay
        /// separate from the original. The copied collection keeps this object as its loader, and
        /// the Culture object is shared.
        /// </summary>
        public object Clone()
        {
            BlogCategory clone = (BlogCategory)MemberwiseClone();
            clone._locales = ( LocaleCollection<BlogCategoryLocale> )_locales.Clone();

            return clone;
        }

        #endregion
        #region ILocaleLoader Members

        /// <summary>
        /// Copies the repository results into an IList&lt;ILocale&gt;, the type LocaleCollection
        /// expects from its loader.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            IList<ILocale> localeList = new List<ILocale>();

            foreach ( BlogCategoryLocale locale in DataAccessContext.BlogCategoryRepository.GetLocales( BlogCategoryID ) )
            {
                localeList.Add( locale );
            }

            return localeList;
        }

        #endregion

        
        /// <summary>
        /// Falls back to Description when the culture's MetaDescription is null or empty. Example:
        /// an empty meta description with description "Shoes" returns "Shoes". The first indexer
        /// call may trigger loading; the repeat calls find the entry in memory.
        /// </summary>
        public string GetMetaDescription( Culture culture )
        {
            if ( !string.IsNullOrEmpty( Locales[culture].MetaDescription ) )
                return Locales[culture].MetaDescription;

            return Locales[culture].Description;
        }

        /// <summary>
        /// Falls back to the culture's Name when MetaKeyword is null or empty.
        /// </summary>
        public string GetMetaKeyword( Culture culture )
        {
            if ( !string.IsNullOrEmpty( Locales[culture].MetaKeyword ) )
                return Locales[culture].MetaKeyword;

            return Locales[culture].Name;
        }

    }
}
