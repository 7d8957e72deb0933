/*
 * Represents one option a shopper picked for an order item: the option item, the type of its
 * group, any typed details, a stock flag and, for uploads, a temporary file. Both constructors set
 * the shared fields through Initialize, and every value is read-only afterwards. GetDisplayedName
 * turns these values into a label of the form "group : value", with the added cost when there is
 * one. It fetches the option group's name from the repository in the requested culture.
 */
using Torvalio.Domain.Products;
namespace Torvalio.Domain.Orders
{
    [System.Serializable]
    public class OptionItemValue
    {
        private OptionItem _optionItem;
        private OptionGroup.OptionGroupType _groupType;
        private string _details;
        private bool _useStock;
        private TempUploadedFile _tempUploadedFile;

        /// <summary>
        /// Shared by both constructors so the four common fields are set the same way in each.
        /// _tempUploadedFile is left null unless the five-argument constructor is used.
        /// </summary>
        void Initialize(OptionItem optionItem, OptionGroup.OptionGroupType groupType, string details, bool useStock)
        {
            _optionItem = optionItem;
            _groupType = groupType;
            _details = details;
            _useStock = useStock;
        }

        public OptionItemValue(OptionItem optionItem, OptionGroup.OptionGroupType groupType, string details, bool useStock)
        {
            Initialize(optionItem, groupType, details, useStock);
        }

        /// <summary>
        /// Use this overload for upload-type options, so TempUploadedFile carries the shopper's
        /// file alongside the details.
        /// </summary>
        public OptionItemValue(OptionItem optionItem, OptionGroup.OptionGroupType groupType, string details, bool useStock, TempUploadedFile tempUploadedFile)
        {
            Initialize(optionItem, groupType, details, useStock);
            _tempUploadedFile = tempUploadedFile;
        }

        public OptionItem OptionItem
        {
            get
            {
                return _optionItem;
            }
        }

        public OptionGroup.OptionGroupType GroupType
        {
            get
            {
                return _groupType;
            }
        }

        /// <summary>
        /// Reads through _optionItem, so this and Name need the object to have been built with a
        /// non-null option item.
        /// </summary>
        public string OptionItemID
        {
            get
            {
                return _optionItem.OptionItemID;
            }
        }

        public string Name
        {
            get
            {
                return OptionItem.Name;
            }
        }

        public string Details
        {
            get
            {
                return _details;
            }
        }

        public bool UseStock
        {
            get
            {
                return _useStock;
            }
        }

        public TempUploadedFile TempUploadedFile
        {
            get
            {
                return _tempUploadedFile;
            }
        }

        public string GetDisplayedName( Culture culture, Currency currency )
        {
            // Starts from the item's name in the given culture. For text and upload groups the
            // code below replaces it.
            string displayedName = OptionItem.Locales[culture].Name;

            // Text, Upload and UploadRequired groups show the shopper's own input from Details
            // instead of the item name. An empty or null value shows as "N/A".
            if ( GroupType == OptionGroup.OptionGroupType.Text || GroupType == OptionGroup.OptionGroupType.Upload || GroupType == OptionGroup.OptionGroupType.UploadRequired )
            {
                if ( string.IsNullOrEmpty( Details ) )
                    displayedName = "N/A";
                else
                    displayedName = Details;
            }

            // The group name is looked up again on every call, in the same culture as the item
            // name.
            OptionGroup optionGroup = DataAccessContext.OptionGroupRepository.GetOne( culture, OptionItem.OptionGroupID );

            // Price items show a fixed amount formatted by the currency. For example, PriceToAdd
            // 2.50 gives "group : value (cost +" followed by currency.FormatPrice(2.50) and ")". A
            // zero amount drops the cost part.
            if ( OptionItem.OptionItemType == OptionItem.PriceType.Price )
            {
                if ( OptionItem.PriceToAdd != 0.0m )
                {
                    return string.Format( "{0} : {1} (cost +{2})", optionGroup.Name, displayedName, currency.FormatPrice( OptionItem.PriceToAdd ) );
                }
                else 
                {
                    return string.Format( "{0} : {1}", optionGroup.Name, displayedName );
                }
            }
            else
            {
                // Any other price type shows a percentage. For example, PercentageChange 10 gives
                // "group : value (cost +10%)", and 0 shows no cost part.
                if ( OptionItem.PercentageChange != 0 )
                {
                    return string.Format( "{0} : {1} (cost +{2}%)", optionGroup.Name, displayedName, OptionItem.PercentageChange );
                }
                else
                {
                    return string.Format( "{0} : {1}", optionGroup.Name, displayedName );
                }
            }
        }
    }
}
