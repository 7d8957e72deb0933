/*
 * Represents one selectable option in a group, with an added price or percentage, an added weight
 * and an image, plus per-culture names. It passes itself to its LocaleCollection as the
 * ILocaleLoader, and GetLocales reads the stored locales from the option item repository by
 * OptionItemID. Name reads and writes only the DefaultCulture entry of that collection.
 * GetOptionPrice uses OptionItemType to choose between a fixed amount and a percentage of the
 * product price. Null returns the shared placeholder whose IsNull is true.
 */
using System;
using System.Collections.Generic;

namespace Torvalio.Domain.Products
{
    /// <summary>
    /// This is a class for OptionItem table. It has the primary key field of OptionItemID and
    /// there are also coresponding properties for other fields in OptionItem table.
    /// </summary>
    [Serializable]
    public class OptionItem : Base.ILocaleLoader, ICloneable
    {
        /// <summary>
        /// Picks the branch in GetOptionPrice: Price returns PriceToAdd as it stands, and
        /// Percentage scales the product price by PercentageChange.
        /// </summary>
        public enum PriceType
        {
            Price = 0,
            Percentage = 1
        }

        #region Public

        public OptionItem( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // The collection receives this item so that it has a loader whose GetLocales supplies
            // the stored locales.
            _locales = new Torvalio.Domain.Base.LocaleCollection<OptionItemLocale>( this );
        }

        public static OptionItem Null
        {
            get { return NullOptionItem.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public String OptionItemID
        {
            get { return _optionItemID; }
            set { _optionItemID = value; }
        }

        public String OptionGroupID
        {
            get { return _optionGroupID; }
            set { _optionGroupID = value; }
        }

        public PriceType OptionItemType
        {
            get { return _optionItemType; }
            set { _optionItemType = value; }
        }

        public Decimal PriceToAdd
        {
            get { return _priceToAdd; }
            set { _priceToAdd = value; }
        }

        /// <summary>
        /// This value is in percentage points, not a fraction, because GetOptionPrice divides it by
        /// 100 before multiplying.
        /// </summary>
        public Double PercentageChange
        {
            get { return _percentageChange; }
            set { _percentageChange = value; }
        }

        public Double WeightToAdd
        {
            get { return _weightToAdd; }
            set { _weightToAdd = value; }
        }

        public String ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public Base.LocaleCollection<OptionItemLocale> Locales
        {
            get { return _locales; }
        }

        public String Name
        {
            get
            {
                // Only the DefaultCulture name is read here, so other cultures' names must be
                // reached through Locales.
                return Locales[DefaultCulture].Name;
            }
            set
            {
                // The setter goes through GetNoLoad instead of the indexer that the getter uses.
                Locales.GetNoLoad( DefaultCulture ).Name = value;
            }
        }

        public IList<Base.ILocale> GetLocales()
        {
            IList<Base.ILocale> localeList = new List<Base.ILocale>();
            // A new list is built on each call, and each repository locale is added as an ILocale.
            foreach (OptionItemLocale locale in DataAccessContext.OptionItemRepository.GetLocales( OptionItemID ))
            {
                localeList.Add( locale );
            }
            return localeList;
        }

        public object Clone()
        {
            // MemberwiseClone alone would leave both items sharing one locale collection, so the
            // clone gets its own copy and later locale edits on either item do not reach the
            // other.
            OptionItem clone = (OptionItem)this.MemberwiseClone();
            clone._locales = (Torvalio.Domain.Base.LocaleCollection<OptionItemLocale>)this.Locales.Clone();
            return clone;
        }

        public decimal GetOptionPrice( decimal productPrice )
        {
            // A fixed-price option ignores productPrice entirely. For example, PriceToAdd 5 gives
            // 5 whether the product costs 20 or 200.
            if (OptionItemType == Products.OptionItem.PriceType.Price)
                return PriceToAdd;

            // For example, PercentageChange 10 and productPrice 200 give (decimal)0.1 * 200 = 20.
            // A negative percentage such as -10 gives -20 and lowers the total.
            return ( decimal )( PercentageChange / 100 ) * productPrice;
        }

        #endregion



        #region Private
        /// <summary>
        /// With no initializer this takes the enum's zero value, Price, so a new item adds
        /// PriceToAdd, which starts at 0.
        /// </summary>
        private OptionItem.PriceType _optionItemType;
        private string _optionItemID = "0";
        private string _optionGroupID = "0";
        private decimal _priceToAdd = 0;
        private double _percentageChange = 0;
        private double _weightToAdd = 0;
        private string _imageFile = String.Empty;

        private Culture _defaultCulture;
        private Base.LocaleCollection<OptionItemLocale> _locales;
        #endregion
    }
}
