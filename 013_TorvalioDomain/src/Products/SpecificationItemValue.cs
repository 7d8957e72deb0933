/*
 * Models one allowed value of a specification item, linked by SpecificationItemID. It holds a raw
 * Value string and a localized DisplayValue kept in a LocaleCollection for the default culture.
 * Unlike the other locale loaders here, its GetLocales queries no repository and returns an empty
 * list. Clone gives the copy its own collection, and SpecificationItemValue.Null returns a shared
 * object whose IsNull is true.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    [Serializable]
    public class SpecificationItemValue : ILocaleLoader, ICloneable
    {
        private Culture _defaultCulture;

        private LocaleCollection<SpecificationItemValueLocale> _locales;

        private string _specificationItemValueID = "0";
        private string _specificationItemID = "0";
        private string _value = String.Empty;

        public SpecificationItemValue( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<SpecificationItemValueLocale>( this );
        }

        // Static

        public static SpecificationItemValue Null
        {
            get { return NullSpecificationItemValue.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties

        public string SpecificationItemValueID
        {
            get { return _specificationItemValueID; }
            set { _specificationItemValueID = value; }
        }

        public string SpecificationItemID
        {
            get { return _specificationItemID; }
            set { _specificationItemID = value; }
        }

        /// <summary>
        /// The stored value, the same for all cultures. DisplayValue holds the localized text shown
        /// for it.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<SpecificationItemValueLocale> Locales
        {
            get { return _locales; }
        }

        /// <summary>
        /// Reads through the collection's indexer and writes through GetNoLoad, both for
        /// DefaultCulture.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return Locales[DefaultCulture].DisplayValue;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).DisplayValue = value;
            }
        }

        /// <summary>
        /// Returns a new empty list on every call, so locales given to this collection have to be
        /// set through DisplayValue or Locales.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();

            // No have locales now
            return list;
        }

        //clone both group and locale
        public object Clone()
        {
            // Apart from the recloned collection, the copy shares the Culture reference, and its
            // other fields are immutable strings.
            SpecificationItemValue result = (SpecificationItemValue) MemberwiseClone();
            result._locales = (LocaleCollection<SpecificationItemValueLocale>) Locales.Clone();

            return result;
        }
    }
}
