/*
 * Models one specification attribute in a group, identified by SpecificationItemID and
 * SpecificationGroupID. It has a plain Name, an input control type, and a flag for faceted search.
 * Description and DisplayName are read and written per culture through a LocaleCollection, whose
 * loader is this item fetching locales from the specification-item repository. Clone separates the
 * locale collection, and SpecificationItem.Null returns a shared object whose IsNull is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    [Serializable]
    public class SpecificationItem : ILocaleLoader, ICloneable
    {
        private Culture _defaultCulture;

        private LocaleCollection<SpecificationItemLocale> _locales;

        private string _specificationItemID = "0";
        private string _specificationGroupID = "0";
        private string _name = String.Empty;
        /// <summary>
        /// A new item defaults to a Textbox control and is left out of faceted search.
        /// </summary>
        private SpecificationItemControlType _type = SpecificationItemControlType.Textbox;
        private bool _useInFacetedSearch = false;

        public SpecificationItem( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<SpecificationItemLocale>( this );
        }

        // Static

        public static SpecificationItem Null
        {
            get { return NullSpecificationItem.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties

        public string SpecificationItemID
        {
            get { return _specificationItemID; }
            set { _specificationItemID = value; }
        }

        public string SpecificationGroupID
        {
            get { return _specificationGroupID; }
            set { _specificationGroupID = value; }
        }

        /// <summary>
        /// A single name for all cultures. Per-culture wording goes through DisplayName.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public SpecificationItemControlType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool UseInFacetedSearch
        {
            get { return _useInFacetedSearch; }
            set { _useInFacetedSearch = value; }
        }
        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<SpecificationItemLocale> Locales
        {
            get { return _locales; }
        }

        public string Description
        {
            get
            {
                return Locales[DefaultCulture].Description;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).Description = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return Locales[DefaultCulture].DisplayName;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).DisplayName = value;
            }
        }

        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            // Locales are looked up by SpecificationItemID, so an item whose ID is still "0"
            // queries with "0".
            foreach ( SpecificationItemLocale locale in DataAccessContext.SpecificationItemRepository.GetLocales( SpecificationItemID ) )
                list.Add( locale );

            return list;
        }

        // Clone both group and locale
        public object Clone()
        {
            // After the shallow copy, the cloned locale collection keeps localized edits on the
            // clone from going through the original's collection.
            SpecificationItem result = (SpecificationItem) MemberwiseClone();
            result._locales = (LocaleCollection<SpecificationItemLocale>) Locales.Clone();

            return result;
        }
    }
}
