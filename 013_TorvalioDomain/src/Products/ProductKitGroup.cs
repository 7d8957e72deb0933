/*
 * A kit group is a set of selectable products, each a ProductKitItem, shown as radio buttons, a
 * drop-down or check boxes. Its name and description come from a locale collection for the default
 * culture, and GetLocales fills that collection from the kit-group repository. The item list loads
 * lazily from the repository on first read, using the group ID and culture current at that moment.
 * Clone separates the locale collection, but the copy keeps the same item list reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductKitGroup : ILocaleLoader, ICloneable
    {
        /// <summary>
        /// Unknown is the default that new groups start with until a type is assigned.
        /// </summary>
        public enum ProductKitGroupType
        {
            Radio,
            DropDown,
            Checkbox,
            Unknown
        }

        private Culture _defaultCulture;

        private LocaleCollection<ProductKitGroupLocale> _locales;
        private IList<ProductKitItem> _productKitItems;

        private string _productKitGroupID = "0";
        /// <summary>
        /// New groups start as type Unknown and not required.
        /// </summary>
        private ProductKitGroupType _type = ProductKitGroupType.Unknown;
        private bool _isRequired = false;

        // Static

        public static ProductKitGroup Null
        {
            get { return NullProductKitGroup.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties

        public string ProductKitGroupID
        {
            get { return _productKitGroupID; }
            set { _productKitGroupID = value; }
        }

        public ProductKitGroupType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<ProductKitGroupLocale> Locales
        {
            get { return _locales; }
        }

        public string Name
        {
            get
            {
                return Locales[DefaultCulture].Name;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).Name = value;
            }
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

        public IList<ProductKitItem> ProductKitItems
        {
            get
            {
                // The item list loads on the first read and is cached after that. Assigning null
                // makes the next read query the repository again, so set ProductKitGroupID and
                // DefaultCulture before the first read.
                if ( _productKitItems == null )
                    _productKitItems = DataAccessContext.ProductKitGroupRepository.GetProductKitItems( ProductKitGroupID, DefaultCulture );
                return _productKitItems;
            }
            set
            {
                _productKitItems = value;
            }
        }

        // Constructors

        public ProductKitGroup( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // The collection receives this group as its ILocaleLoader.
            _locales = new LocaleCollection<ProductKitGroupLocale>( this );
        }

        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( ProductKitGroupLocale locale in DataAccessContext.ProductKitGroupRepository.GetLocales( ProductKitGroupID ) )
                list.Add( locale );

            return list;
        }

        //clone both group and locale
        public object Clone()
        {
            // MemberwiseClone copies the _productKitItems reference, so the clone and the original
            // share one item list unless either is reassigned.
            ProductKitGroup result = (ProductKitGroup) MemberwiseClone();
            result._locales = (LocaleCollection<ProductKitGroupLocale>) Locales.Clone();

            return result;
        }
    }
}
