#pragma warning disable 1591

namespace Torvalio.QuickBooks.Qbxml70 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class QBXMLSubscriptionMsgsRq {
        
        private object[] itemsField;

        [System.Xml.Serialization.XmlElement("DataEventSubscriptionAddRq", typeof(DataEventSubscriptionAddRqType))]
        [System.Xml.Serialization.XmlElement("DataEventSubscriptionQueryRq", typeof(DataEventSubscriptionQueryRqType))]
        [System.Xml.Serialization.XmlElement("SubscriptionDelRq", typeof(SubscriptionDelRqType))]
        [System.Xml.Serialization.XmlElement("UIEventSubscriptionAddRq", typeof(UIEventSubscriptionAddRqType))]
        [System.Xml.Serialization.XmlElement("UIEventSubscriptionQueryRq", typeof(UIEventSubscriptionQueryRqType))]
        [System.Xml.Serialization.XmlElement("UIExtensionSubscriptionAddRq", typeof(UIExtensionSubscriptionAddRqType))]
        [System.Xml.Serialization.XmlElement("UIExtensionSubscriptionQueryRq", typeof(UIExtensionSubscriptionQueryRqType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}

#pragma warning restore 1591
