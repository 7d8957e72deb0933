/*
 * Represents a product option group, such as a radio list or an upload field, with a name and
 * display text that vary by culture. The texts live in a LocaleCollection that uses this object as
 * its ILocaleLoader: GetLocales supplies the stored locales from the repository. Name and
 * DisplayText read and write the entry for DefaultCulture. NullOptionGroup provides a shared null
 * object, so callers test IsNull instead of comparing with null.
 */
using System;
using System.Collections.Generic;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.Base;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Products
{
    public class OptionGroup : ILocaleLoader, ICloneable
    {
        public enum OptionGroupType
        {
            Radio,
            DropDown,
            Text,
            InputList,
            Upload,
            UploadRequired,
            Unknown
        }

        /// <summary>
        /// An ID of "0" is the default for a group that has no stored ID, and NullOptionGroup keeps
        /// this value.
        /// </summary>
        private string _optionGroupID = "0";

        public static OptionGroup Null
        {
            get { return NullOptionGroup.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
        
        public string OptionGroupID
        {
            get { return _optionGroupID; }
            set { _optionGroupID = value; }
        }

        OptionGroupType _type = OptionGroupType.Unknown;
        public OptionGroupType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        Culture _defaultCulture;
        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        LocaleCollection<OptionGroupLocale> _locales;
        public LocaleCollection<OptionGroupLocale> Locales
        {
            get { return _locales; }
        }

        /// <summary>
        /// Reading goes through the collection indexer, while writing uses GetNoLoad, so setting a
        /// name does not go through the indexer's path.
        /// </summary>
        public string Name
        {
            get { return Locales[DefaultCulture].Name; }
            set { Locales.GetNoLoad( DefaultCulture ).Name = value; }
        }

        public string DisplayText
        {
            get { return Locales[DefaultCulture].DisplayText; }
            set { Locales.GetNoLoad( DefaultCulture ).DisplayText = value; }
        }

        /// <summary>
        /// Queries the repository on every access, with no caching, so each read returns the items
        /// currently stored for DefaultCulture and this group's ID.
        /// </summary>
        public IList<OptionItem> OptionItems
        {
            get 
            {
                    return DataAccessContext.OptionItemRepository.GetByOptionGroupID( DefaultCulture, OptionGroupID );
            }
        }

        public OptionGroup( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<OptionGroupLocale>( this );
        }

        public IList<ILocale> GetLocales()
        {
            List<ILocale> result = new List<ILocale>();
            foreach ( OptionGroupLocale locale in
                DataAccessContext.OptionGroupRepository.GetLocales( OptionGroupID ) )
            {
                result.Add( locale );
            }

            return result;
        }
        
        /// <summary>
        /// MemberwiseClone is shallow, so the locale collection is cloned separately; otherwise,
        /// editing Name on the copy would change the original's locale objects.
        /// </summary>
        public Object Clone()
        {
            OptionGroup result = (OptionGroup) this.MemberwiseClone();
            result._locales = (LocaleCollection<OptionGroupLocale>) Locales.Clone();

            return result;
        }
    }

    /// <summary>
    /// A single shared instance with Culture.Null stands in for a missing option group; IsNull is
    /// its only override.
    /// </summary>
    public class NullOptionGroup : OptionGroup
    {
        public static OptionGroup Instance
        {
            get { return _instance; }
        }

        private static OptionGroup _instance = new NullOptionGroup();

        private NullOptionGroup()
            : base( Culture.Null )
        {
        }

        public override bool IsNull
        {
            get { return true; }
        }            
    }
}
