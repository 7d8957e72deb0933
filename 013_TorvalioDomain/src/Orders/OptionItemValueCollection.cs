using System;
using System.Collections.Generic;
using System.Text;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// The options chosen for one cart line. ToString gives the text stored in the CartItem
    /// table's OptionItemIDs column, and the (culture, text, productID) constructor rebuilds the
    /// collection from it.
    /// </summary>
    [Serializable]
    public class OptionItemValueCollection : List<OptionItemValue>
    {
        private static OptionItemValueCollection _null = new OptionItemValueCollection();

        /// <summary>
        /// Separates the entries of the stored text.
        /// </summary>
        private const char EntrySeparator = ',';

        /// <summary>
        /// Separates an option item ID from its escaped details within one entry.
        /// </summary>
        private const char DetailsSeparator = ':';

        /// <summary>
        /// The stored form of one option: its ID alone, or "ID:details" with the details
        /// URI-escaped so that commas and colons typed by the customer cannot split the text.
        /// For example, item 12 with details "Hi, Bob" gives "12:Hi%2C%20Bob".
        /// </summary>
        private static string CreateEntryText( OptionItemValue value )
        {
            if (String.IsNullOrEmpty( value.Details ))
                return value.OptionItemID;
            else
                return value.OptionItemID + DetailsSeparator + Uri.EscapeDataString( value.Details );
        }

        /// <summary>
        /// Entry texts in ascending order, so two collections holding the same options in a
        /// different order give the same list.
        /// </summary>
        private List<string> GetSortedEntryTexts()
        {
            List<string> entries = new List<string>();
            foreach (OptionItemValue value in this)
                entries.Add( CreateEntryText( value ) );

            entries.Sort( StringComparer.Ordinal );
            return entries;
        }

        private static OptionGroup.OptionGroupType GetGroupType(
            IList<ProductOptionGroup> productOptionGroups, string optionGroupID, out bool useStock )
        {
            foreach (ProductOptionGroup productOptionGroup in productOptionGroups)
            {
                if (productOptionGroup.OptionGroupID == optionGroupID)
                {
                    useStock = productOptionGroup.UseStock;
                    return productOptionGroup.OptionGroup.Type;
                }
            }

            useStock = false;
            return OptionGroup.OptionGroupType.Unknown;
        }

        public OptionItemValueCollection()
        {
        }

        /// <summary>
        /// Rebuilds the options from the text ToString gave. Each option item is read in the given
        /// culture; its group type and UseStock flag come from the product's option groups. An
        /// item whose group the product no longer has gets the Unknown type and does not use
        /// stock, and an item no longer stored comes back as the null option item, so that
        /// CartItem.ValidateReferredObjects can reject the line. Null or empty text gives an empty
        /// collection.
        /// </summary>
        public OptionItemValueCollection( Culture culture, string optionItemIDs, string productID )
        {
            if (String.IsNullOrEmpty( optionItemIDs ))
                return;

            string[] entries = optionItemIDs.Split( new char[] { EntrySeparator }, StringSplitOptions.RemoveEmptyEntries );
            if (entries.Length == 0)
                return;

            IList<ProductOptionGroup> productOptionGroups =
                DataAccessContext.ProductRepository.GetProductOptionGroups( culture, productID );

            foreach (string entry in entries)
            {
                string optionItemID = entry.Trim();
                string details = String.Empty;

                int separatorIndex = entry.IndexOf( DetailsSeparator );
                if (separatorIndex >= 0)
                {
                    optionItemID = entry.Substring( 0, separatorIndex ).Trim();
                    details = Uri.UnescapeDataString( entry.Substring( separatorIndex + 1 ) );
                }

                OptionItem optionItem = DataAccessContext.OptionItemRepository.GetOne( culture, optionItemID );

                bool useStock;
                OptionGroup.OptionGroupType groupType =
                    GetGroupType( productOptionGroups, optionItem.OptionGroupID, out useStock );

                Add( new OptionItemValue( optionItem, groupType, details, useStock ) );
            }
        }

        /// <summary>
        /// A shared empty collection for lines without options.
        /// </summary>
        public static OptionItemValueCollection Null
        {
            get { return _null; }
        }

        /// <summary>
        /// Sum of the options' price changes for a line priced productPrice. Fixed-price options
        /// add their amount and percentage options a share of productPrice.
        /// </summary>
        public decimal GetOptionPrice( decimal productPrice )
        {
            decimal price = 0;
            foreach (OptionItemValue value in this)
                price += value.OptionItem.GetOptionPrice( productPrice );

            return price;
        }

        /// <summary>
        /// Sum of the weight the options add to one unit.
        /// </summary>
        public double GetOptionWeight()
        {
            double weight = 0;
            foreach (OptionItemValue value in this)
                weight += value.OptionItem.WeightToAdd;

            return weight;
        }

        /// <summary>
        /// IDs of the options whose group tracks stock for the product, in collection order. These
        /// pick the product's stock record.
        /// </summary>
        public string[] GetUseStockOptionItemIDs()
        {
            List<string> optionItemIDs = new List<string>();
            foreach (OptionItemValue value in this)
            {
                if (value.UseStock)
                    optionItemIDs.Add( value.OptionItemID );
            }

            return optionItemIDs.ToArray();
        }

        /// <summary>
        /// The options whose group tracks stock, as a new collection.
        /// </summary>
        public OptionItemValueCollection GetUseStockOptionItems()
        {
            OptionItemValueCollection result = new OptionItemValueCollection();
            foreach (OptionItemValue value in this)
            {
                if (value.UseStock)
                    result.Add( value );
            }

            return result;
        }

        public string[] ConvertToIDArray()
        {
            List<string> optionItemIDs = new List<string>();
            foreach (OptionItemValue value in this)
                optionItemIDs.Add( value.OptionItemID );

            return optionItemIDs.ToArray();
        }

        public OptionItemValueCollection GetOptionItemsByGroupType( OptionGroup.OptionGroupType groupType )
        {
            OptionItemValueCollection result = new OptionItemValueCollection();
            foreach (OptionItemValue value in this)
            {
                if (value.GroupType == groupType)
                    result.Add( value );
            }

            return result;
        }

        public OptionItemValueCollection GetOptionItemsNotInGroupType( OptionGroup.OptionGroupType groupType )
        {
            OptionItemValueCollection result = new OptionItemValueCollection();
            foreach (OptionItemValue value in this)
            {
                if (value.GroupType != groupType)
                    result.Add( value );
            }

            return result;
        }

        /// <summary>
        /// A new collection holding the same option values.
        /// </summary>
        public OptionItemValueCollection Clone()
        {
            OptionItemValueCollection result = new OptionItemValueCollection();
            result.AddRange( this );
            return result;
        }

        /// <summary>
        /// Displayed names of the options that carry an uploaded file, joined by ", ", as stored
        /// in OrderItem.UploadFile; OrderItem.GetUploadedOptionNames splits it again. For example,
        /// "Logo : a.png, Back : b.png". Empty when nothing was uploaded.
        /// </summary>
        public string GetUploadedListString( Culture culture, Currency currency )
        {
            List<string> names = new List<string>();
            foreach (OptionItemValue value in this)
            {
                if (value.TempUploadedFile != null)
                    names.Add( value.GetDisplayedName( culture, currency ) );
            }

            return String.Join( ", ", names.ToArray() );
        }

        /// <summary>
        /// Two collections are equal when they hold the same option items with the same details,
        /// in any order. Cart uses this to merge a new line into an existing one.
        /// </summary>
        public override bool Equals( object obj )
        {
            OptionItemValueCollection other = obj as OptionItemValueCollection;
            if (other == null)
                return false;

            if (Count != other.Count)
                return false;

            List<string> entries = GetSortedEntryTexts();
            List<string> otherEntries = other.GetSortedEntryTexts();
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i] != otherEntries[i])
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return String.Join( EntrySeparator.ToString(), GetSortedEntryTexts().ToArray() ).GetHashCode();
        }

        /// <summary>
        /// The stored form: the entries joined by commas in collection order, for example
        /// "12,15:Hello%20there". An empty collection gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (OptionItemValue value in this)
            {
                if (builder.Length > 0)
                    builder.Append( EntrySeparator );
                builder.Append( CreateEntryText( value ) );
            }

            return builder.ToString();
        }
    }
}
