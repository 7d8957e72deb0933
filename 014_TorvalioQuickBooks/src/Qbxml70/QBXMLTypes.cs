#pragma warning disable 1591

// The qbXML 7.0 requests the export states build and the answers they read, with the members
// they use, in the element order of the qbXML schema.
namespace Torvalio.QuickBooks.Qbxml70 {
    using System.Xml.Serialization;

    /// <summary>
    /// Each choice enum's member names must equal the XmlElement names it selects, because the
    /// serializer matches them by name. IncludeInSchema=false keeps the enum out of any generated
    /// schema.
    /// </summary>
    [XmlType(IncludeInSchema=false)]
    public enum ItemsChoiceType88 { QBXMLMsgsRq, QBXMLMsgsRs, QBXMLSubscriptionMsgsRq, QBXMLSubscriptionMsgsRs, SignonMsgsRq, SignonMsgsRs }

    // The choice of a list query: by list IDs or by a range of names.
    [XmlType(IncludeInSchema=false)]
    public enum ItemsChoiceType25 { ListID, NameRangeFilter }

    /// <summary>
    /// SalesOrPurchase uses ItemChoiceType2 and SalesOrPurchaseMod uses ItemChoiceType3. Each enum
    /// picks Price or PricePercent.
    /// </summary>
    [XmlType(IncludeInSchema=false)]
    public enum ItemChoiceType2 { Price, PricePercent }

    [XmlType(IncludeInSchema=false)]
    public enum ItemChoiceType3 { Price, PricePercent }

    public class NameRangeFilter {
        public string FromName;
        public string ToName;
    }

    /// <summary>
    /// A null field is left out of the written XML, so a ref may carry only ListID or only
    /// FullName.
    /// </summary>
    public class AccountRef { public string ListID; public string FullName; }
    public class CustomerRef { public string ListID; public string FullName; }
    public class CustomerMsgRef { public string ListID; public string FullName; }
    public class CustomerSalesTaxCodeRef { public string ListID; public string FullName; }
    public class ItemRef { public string ListID; public string FullName; }
    public class ItemSalesTaxRef { public string ListID; public string FullName; }
    public class SalesTaxCodeRef { public string ListID; public string FullName; }

    public class BillAddress {
        public string Addr1;
        public string Addr2;
        public string City;
        public string State;
        public string PostalCode;
        public string Country;
    }

    public class ShipAddress {
        public string Addr1;
        public string Addr2;
        public string City;
        public string State;
        public string PostalCode;
        public string Country;
        public string Note;
    }

    // Customers

    public class CustomerQueryRqType {
        /// <summary>
        /// Items and ItemsElementName are parallel arrays of equal length. Entry i of
        /// ItemsElementName names the element written for Items[i]: a ListID entry must hold a
        /// string, a NameRangeFilter entry a NameRangeFilter.
        /// </summary>
        [XmlElement("ListID", typeof(string))]
        [XmlElement("NameRangeFilter", typeof(NameRangeFilter))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        [XmlIgnore]
        public ItemsChoiceType25[] ItemsElementName;
    }

    public class CustomerAdd {
        public string Name;
        public string FirstName;
        public string LastName;
        public BillAddress BillAddress;
        public ShipAddress ShipAddress;
        public string Phone;
        public string Fax;
        public string Email;
        public SalesTaxCodeRef SalesTaxCodeRef;
        public string Notes;
    }

    public class CustomerAddRqType {
        public CustomerAdd CustomerAdd;
    }

    public class CustomerMod {
        public string ListID;
        /// <summary>
        /// This must be the EditSequence from the latest CustomerRet for this ListID; QuickBooks
        /// refuses a change made against an older one.
        /// </summary>
        public string EditSequence;
        public string Name;
        public string FirstName;
        public string LastName;
        public BillAddress BillAddress;
        public ShipAddress ShipAddress;
        public string Phone;
        public string Fax;
        public string Email;
        public SalesTaxCodeRef SalesTaxCodeRef;
        public string Notes;
    }

    public class CustomerModRqType {
        public CustomerMod CustomerMod;
    }

    public class CustomerRet {
        public string ListID;
        public string EditSequence;
        public string Name;
        public string FullName;
        public string Notes;
    }

    public class CustomerQueryRsType {
        [XmlElement("CustomerRet")]
        public CustomerRet[] CustomerRet;
        /// <summary>
        /// xs:integer has no size limit, so the serializer maps it to string. Parse it before
        /// comparing it as a number.
        /// </summary>
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    public class CustomerAddRsType {
        public CustomerRet CustomerRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    public class CustomerModRsType {
        public CustomerRet CustomerRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    // Non-inventory items (the store's products)

    public class ItemNonInventoryQueryRqType {
        /// <summary>
        /// These are the same parallel arrays as in CustomerQueryRqType.
        /// </summary>
        [XmlElement("ListID", typeof(string))]
        [XmlElement("NameRangeFilter", typeof(NameRangeFilter))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        [XmlIgnore]
        public ItemsChoiceType25[] ItemsElementName;
    }

    public class SalesOrPurchase {
        public string Desc;
        /// <summary>
        /// ItemElementName decides whether the single Item string is written as Price or
        /// PricePercent. Left unset, it is the enum's first member, Price.
        /// </summary>
        [XmlElement("Price", typeof(string))]
        [XmlElement("PricePercent", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName;
        public AccountRef AccountRef;
    }

    public class SalesOrPurchaseMod {
        public string Desc;
        [XmlElement("Price", typeof(string))]
        [XmlElement("PricePercent", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType3 ItemElementName;
        public AccountRef AccountRef;
    }

    public class ItemNonInventoryAdd {
        public string Name;
        public string ManufacturerPartNumber;
        public SalesTaxCodeRef SalesTaxCodeRef;
        /// <summary>
        /// The C# field is named Item, but it is written and read as the SalesOrPurchase element.
        /// </summary>
        [XmlElement("SalesOrPurchase")]
        public SalesOrPurchase Item;
    }

    public class ItemNonInventoryAddRqType {
        public ItemNonInventoryAdd ItemNonInventoryAdd;
    }

    public class ItemNonInventoryMod {
        public string ListID;
        public string EditSequence;
        public string Name;
        public string ManufacturerPartNumber;
        public SalesTaxCodeRef SalesTaxCodeRef;
        [XmlElement("SalesOrPurchaseMod")]
        public SalesOrPurchaseMod Item;
    }

    public class ItemNonInventoryModRqType {
        public ItemNonInventoryMod ItemNonInventoryMod;
    }

    public class ItemNonInventoryRet {
        public string ListID;
        public string EditSequence;
        public string Name;
        public string FullName;
        /// <summary>
        /// Only a SalesOrPurchase child is mapped. The serializer skips any other child element,
        /// and Item then stays null.
        /// </summary>
        [XmlElement("SalesOrPurchase", typeof(SalesOrPurchase))]
        public object Item;
    }

    public class ItemNonInventoryQueryRsType {
        [XmlElement("ItemNonInventoryRet")]
        public ItemNonInventoryRet[] ItemNonInventoryRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    public class ItemNonInventoryAddRsType {
        public ItemNonInventoryRet ItemNonInventoryRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    public class ItemNonInventoryModRsType {
        public ItemNonInventoryRet ItemNonInventoryRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }

    // Sales receipts (the store's orders)

    public class SalesReceiptLineAdd {
        public ItemRef ItemRef;
        public string Desc;
        /// <summary>
        /// Quantity and Amount are written exactly as given, so the caller chooses their number
        /// format.
        /// </summary>
        public string Quantity;
        public string Amount;
        public SalesTaxCodeRef SalesTaxCodeRef;
    }

    public class SalesReceiptAdd {
        public CustomerRef CustomerRef;
        public string TxnDate;
        public string RefNumber;
        public BillAddress BillAddress;
        public ShipAddress ShipAddress;
        public ItemSalesTaxRef ItemSalesTaxRef;
        public string Memo;
        public CustomerMsgRef CustomerMsgRef;
        public CustomerSalesTaxCodeRef CustomerSalesTaxCodeRef;
        /// <summary>
        /// Each entry is written as a SalesReceiptLineAdd element, in array order. An entry of any
        /// other type makes serialization throw InvalidOperationException.
        /// </summary>
        [XmlElement("SalesReceiptLineAdd", typeof(SalesReceiptLineAdd))]
        public object[] Items;
    }

    public class SalesReceiptAddRqType {
        public SalesReceiptAdd SalesReceiptAdd;
    }

    public class SalesReceiptRet {
        public string TxnID;
        public string RefNumber;
    }

    public class SalesReceiptAddRsType {
        public SalesReceiptRet SalesReceiptRet;
        [XmlAttribute(DataType="integer")] public string statusCode;
        [XmlAttribute] public string statusSeverity;
        [XmlAttribute] public string statusMessage;
    }
}

#pragma warning restore 1591
