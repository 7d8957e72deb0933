/*
 * Models a named group of specifications. Name is a plain field, while Description and DisplayName
 * are localized through a LocaleCollection for the default culture. The collection's owner is this
 * group, whose GetLocales loads locales from the specification-group repository by ID. Clone gives
 * the copy its own collection object, and SpecificationGroup.Null returns a shared object whose
 * IsNull is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class SpecificationGroup : ILocaleLoader, ICloneable
    {
        private Culture _defaultCulture;

        private LocaleCollection<SpecificationGroupLocale> _locales;

        private string _specificationGroupID = "0";
        /// <summary>
        /// Name is not localized: it is kept here once for all cultures, whereas DisplayName varies
        /// by culture.
        /// </summary>
        private string _name = String.Empty;

        // Static

        public static SpecificationGroup Null
        {
            get { return NullSpecificationGroup.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties

        public string SpecificationGroupID
        {
            get { return _specificationGroupID; }
            set { _specificationGroupID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<SpecificationGroupLocale> Locales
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

        // Constructors

        public SpecificationGroup( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // Passing this makes the group the collection's ILocaleLoader.
            _locales = new LocaleCollection<SpecificationGroupLocale>( this );
        }

        public IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( SpecificationGroupLocale locale in DataAccessContext.SpecificationGroupRepository.GetLocales( SpecificationGroupID ) )
                list.Add( locale );

            return list;
        }

        //clone both group and locale
        public object Clone()
        {
            // The shallow copy would share _locales, so it is replaced with a cloned collection.
            // The Culture reference is still shared.
            SpecificationGroup result = (SpecificationGroup) MemberwiseClone();
            result._locales = (LocaleCollection<SpecificationGroupLocale>) Locales.Clone();

            return result;
        }
    }
}
