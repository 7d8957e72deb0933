#pragma warning disable 1591

namespace Torvalio.QuickBooks.Qbxml70 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class QBXML {
        
        private object[] itemsField;
        
        private ItemsChoiceType88[] itemsElementNameField;

        [System.Xml.Serialization.XmlElement("QBXMLMsgsRq", typeof(QBXMLMsgsRq))]
        [System.Xml.Serialization.XmlElement("QBXMLMsgsRs", typeof(QBXMLMsgsRs))]
        [System.Xml.Serialization.XmlElement("QBXMLSubscriptionMsgsRq", typeof(QBXMLSubscriptionMsgsRq))]
        [System.Xml.Serialization.XmlElement("QBXMLSubscriptionMsgsRs", typeof(QBXMLSubscriptionMsgsRs))]
        [System.Xml.Serialization.XmlElement("SignonMsgsRq", typeof(SignonMsgsRq))]
        [System.Xml.Serialization.XmlElement("SignonMsgsRs", typeof(SignonMsgsRs))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType88[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}

#pragma warning restore 1591
