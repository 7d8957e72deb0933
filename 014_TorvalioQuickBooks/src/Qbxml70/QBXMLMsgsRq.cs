#pragma warning disable 1591

namespace Torvalio.QuickBooks.Qbxml70 {
    using System.Xml.Serialization;

    /// <summary>
    /// The request message set, with the requests the export states send. QuickBooks answers
    /// every request of the set, also after one that fails (onError).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class QBXMLMsgsRq {

        [System.Xml.Serialization.XmlElement("CustomerAddRq", typeof(CustomerAddRqType))]
        [System.Xml.Serialization.XmlElement("CustomerModRq", typeof(CustomerModRqType))]
        [System.Xml.Serialization.XmlElement("CustomerQueryRq", typeof(CustomerQueryRqType))]
        [System.Xml.Serialization.XmlElement("ItemNonInventoryAddRq", typeof(ItemNonInventoryAddRqType))]
        [System.Xml.Serialization.XmlElement("ItemNonInventoryModRq", typeof(ItemNonInventoryModRqType))]
        [System.Xml.Serialization.XmlElement("ItemNonInventoryQueryRq", typeof(ItemNonInventoryQueryRqType))]
        [System.Xml.Serialization.XmlElement("SalesReceiptAddRq", typeof(SalesReceiptAddRqType))]
        public object[] Items;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string onError = "continueOnError";
    }
}

#pragma warning restore 1591
