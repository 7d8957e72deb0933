/*
 * Holds one order line with text IDs that default to "0", name, SKU, price, quantity, upload text
 * and recurring details. It also has helpers that derive display and file names from the stored
 * text. UploadFile holds a comma-separated list of option names; GetUploadedOptionNames splits it
 * and strips a trailing price part from each, and GenerateUploadedFileName builds a file name from
 * the order ID, product ID and an option name.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Returns;

namespace Torvalio.Domain.Orders
{
    public class OrderItem : ICloneable
    {
        private string _orderItemID = "0";
        private string _orderID = "0";
        private string _productID = "0";
        private string _name = string.Empty;
        private int _quantity = 0;
        private string _sku = string.Empty;
        private string _model = string.Empty;
        private decimal _unitPrice = new decimal(0);
        private string _giftRegistryItemID = "0";
        private string _uploadFile = String.Empty;
        private string _recurringID = "0";
        /// <summary>
        /// Each item starts with its own empty recurring record, so the property is not null unless
        /// a caller sets it so.
        /// </summary>
        private OrderItemRecurring _orderItemRecurring = new OrderItemRecurring();
        private int _downloadCount = 0;

        private string TrimPriceInOption( string optionName )
        {
            // Splits on " (" and, when the last piece ends with ")", drops that piece and joins
            // the rest. "Size : Large (+2.00)" becomes "Size : Large"; a name whose last piece
            // does not end with ")" is returned unchanged.
            string[] splitName = optionName.Split( new string[] { " (" }, System.StringSplitOptions.None );
            string returnString = String.Empty;
            if ( splitName[ splitName.Length - 1 ].EndsWith( ")" ) )
            {
                for ( int i = 0; i < splitName.Length - 1; i++ )
                {
                    returnString = returnString + splitName[ i ];
                }
            }
            else
            {
                returnString = optionName;
            }

            return returnString;
        }

        public OrderItem()
        {
            
        }

        public string OrderItemID
        {
            get { return _orderItemID; }
            set { _orderItemID = value; }
        }

        public string OrderID
        {
            get { return _orderID; }
            set { _orderID = value; }
        }

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public string Sku
        {
            get { return _sku; }
            set { _sku = value; }
        }

        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public decimal UnitPrice
        {
            get { return _unitPrice; }
            set { _unitPrice = value; }
        }

        public string GiftRegistryItemID
        {
            get { return _giftRegistryItemID; }
            set { _giftRegistryItemID = value; }
        }

        public string UploadFile
        {
            get { return _uploadFile; }
            set { _uploadFile = value; }
        }

        public string RecurringID
        {
            get { return _recurringID; }
            set { _recurringID = value; }
        }

        public OrderItemRecurring OrderItemRecurring
        {
            get { return _orderItemRecurring; }
            set { _orderItemRecurring = value; }
        }

        public int DownloadCount
        {
            get { return _downloadCount; }
            set { _downloadCount = value; }
        }

        public decimal ItemSubtotal
        {
            get
            {
                // Computed from the current values on each read rather than stored: UnitPrice 4.50
                // with Quantity 3 gives 13.50.
                return UnitPrice * Quantity;
            }
        }

        public Object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the same
            // OrderItemRecurring instance and changing its properties through one item shows in
            // the other.
            OrderItem clonedItem = ( OrderItem )this.MemberwiseClone();
            return clonedItem;
        }

        public string GetPlainTextName()
        {
            // Turns line breaks in the stored name into commas: "Shirt<br>Size: M" becomes "Shirt,
            // Size: M".
            return Name.Replace("<br>", ", ");
        }

        public IList<string>GetUploadedOptionNames()
        {
            IList<string> uploadList = new List<string>();
            // An empty UploadFile still yields one entry, an empty string, because String.Split
            // returns the whole string when no comma is found.
            string[] uploadSplitList = UploadFile.Split( ',' );
            foreach ( string uploadName in uploadSplitList )
            {
                uploadList.Add(this.TrimPriceInOption(uploadName.Trim()));
            }
            return uploadList;
        }

        public string GenerateUploadedFileName( string optionName )
        {
            // Replaces " : " with "_" and commas with spaces, then strips a trailing price part
            // from the whole name. Order "12", product "7" and option "Logo : pic.png" give
            // "12_7_Logo_pic.png".
            return this.TrimPriceInOption( OrderID + "_" + ProductID + "_" + optionName.Trim().Replace( " : ", "_" ).Replace( ',', ' ' ) );
        }
    }
}
