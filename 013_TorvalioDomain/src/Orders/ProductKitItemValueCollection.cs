using System;
using System.Collections.Generic;

namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// The kit items chosen for one product kit line, with their quantities.
    /// </summary>
    [Serializable]
    public class ProductKitItemValueCollection : List<ProductKitItemValue>
    {
        private static ProductKitItemValueCollection _null = new ProductKitItemValueCollection();

        /// <summary>
        /// One text per chosen item, in ascending order, so the comparison ignores the order the
        /// items were added in.
        /// </summary>
        private List<string> GetSortedEntryTexts()
        {
            List<string> entries = new List<string>();
            foreach (ProductKitItemValue value in this)
            {
                entries.Add( value.ProductKitGroupID + "|" + value.ProductID + "|" +
                    value.Quantity.ToString() + "|" + value.Details );
            }

            entries.Sort( StringComparer.Ordinal );
            return entries;
        }

        public ProductKitItemValueCollection()
        {
        }

        /// <summary>
        /// A shared empty collection for lines that are not product kits.
        /// </summary>
        public static ProductKitItemValueCollection Null
        {
            get { return _null; }
        }

        /// <summary>
        /// Two collections are equal when they hold the same kit groups, products, quantities and
        /// details, in any order. Cart uses this to merge a new kit line into an existing one.
        /// </summary>
        public override bool Equals( object obj )
        {
            ProductKitItemValueCollection other = obj as ProductKitItemValueCollection;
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
            return String.Join( ",", GetSortedEntryTexts().ToArray() ).GetHashCode();
        }
    }
}
