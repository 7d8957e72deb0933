/*
 * Models a manufacturer whose plain fields (ID, URL name, sort order, flags) live on the object,
 * while all display text lives in a LocaleCollection of ManufacturerLocale. The localized
 * properties read through the collection's indexer and write through GetNoLoad, and both use
 * DefaultCulture. The collection is given this object, which implements ILocaleLoader by fetching
 * locales from the manufacturer repository in GetLocales. The meta helpers fall back to ordinary
 * text when the SEO fields are empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class Manufacturer : ILocaleLoader, ICloneable
    {
        private Culture _defaultCulture;

        private LocaleCollection<ManufacturerLocale> _locales;

        private string _manufacturerID = "0";
        private string _urlName = string.Empty;
        private int _sortOrder = 0;
        private bool _isEnabled = true;
        private bool _isShowNewArrival = true;
        /// <summary>
        /// New manufacturers start enabled, show new arrivals, and use an amount of 9.
        /// </summary>
        private int _newArrivalAmount = 9;

        public Manufacturer( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // The collection receives the owning manufacturer, whose GetLocales is the
            // ILocaleLoader callback.
            _locales = new LocaleCollection<ManufacturerLocale>( this );
        }

        public Manufacturer()
        {
            // Without a culture argument, a fresh Culture becomes the default that every localized
            // property reads and writes.
            _defaultCulture = new Culture();
            _locales = new LocaleCollection<ManufacturerLocale>( this );
        }

        // Static

        public static Manufacturer Null
        {
            get { return NullManufacturer.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ManufacturerID
        {
            get { return _manufacturerID; }
            set { _manufacturerID = value; }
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

        public bool IsShowNewArrival
        {
            get { return _isShowNewArrival; }
            set { _isShowNewArrival = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public int NewArrivalAmount
        {
            get { return _newArrivalAmount; }
            set { _newArrivalAmount = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<ManufacturerLocale> Locales
        {
            get { return _locales; }
        }

        public string Name
        {
            get
            {
                // Reads through the indexer, while the setter below uses GetNoLoad. The same split
                // applies to every localized property in this class.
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

        public string LongDescription
        {
            get
            {
                return Locales[DefaultCulture].LongDescription;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).LongDescription = value;
            }
        }

        public string MetaKeyword
        {
            get
            {
                return Locales[DefaultCulture].MetaKeyword;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).MetaKeyword = value;
            }
        }

        public string MetaDescription
        {
            get
            {
                return Locales[DefaultCulture].MetaDescription;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).MetaDescription = value;
            }
        }

        public string ImageAlt
        {
            get
            {
                return Locales[DefaultCulture].ImageAlt;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).ImageAlt = value;
            }
        }

        public string ImageTitle
        {
            get
            {
                return Locales[DefaultCulture].ImageTitle;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).ImageTitle = value;
            }
        }

        public string ImageFile
        {
            get
            {
                return Locales[DefaultCulture].ImageFile;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).ImageFile = value;
            }
        }

        public object Clone()
        {
            Manufacturer result = (Manufacturer) MemberwiseClone();
            // Replaces the shallow-copied collection reference with a cloned collection, so the
            // copy and the original do not share one locale collection object.
            result._locales = (LocaleCollection<ManufacturerLocale>) _locales.Clone();

            return result;
        }

        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            // The locales are fetched by ManufacturerID. An unsaved manufacturer still has ID "0".
            foreach ( ManufacturerLocale locale in DataAccessContext.ManufacturerRepository.GetLocales( ManufacturerID ) )
                list.Add( locale );

            return list;
        }

        public string GetMetaDescription( Culture culture )
        {
            // When the culture's MetaDescription is null or empty, Description is used instead.
            // For example, a locale with MetaDescription "" and Description "Audio gear" returns
            // "Audio gear".
            if ( !String.IsNullOrEmpty( Locales[culture].MetaDescription ) )
                return Locales[culture].MetaDescription;
            else
                return Locales[culture].Description;
        }

        public string GetMetaKeyword( Culture culture )
        {
            // The keyword falls back to the culture's Name when MetaKeyword is null or empty.
            if ( !String.IsNullOrEmpty( Locales[culture].MetaKeyword ) )
                return Locales[culture].MetaKeyword;
            else
                return Locales[culture].Name;
        }
    }
}
