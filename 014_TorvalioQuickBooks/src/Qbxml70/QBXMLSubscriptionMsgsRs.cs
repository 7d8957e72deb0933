#pragma warning disable 1591

namespace Torvalio.QuickBooks.Qbxml70 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class QBXMLSubscriptionMsgsRs {
        
        private object[] itemsField;

        [System.Xml.Serialization.XmlElement("DataEventSubscriptionAddRs", typeof(DataEventSubscriptionAddRsType))]
        [System.Xml.Serialization.XmlElement("DataEventSubscriptionQueryRs", typeof(DataEventSubscriptionQueryRsType))]
        [System.Xml.Serialization.XmlElement("SubscriptionDelRs", typeof(SubscriptionDelRsType))]
        [System.Xml.Serialization.XmlElement("UIEventSubscriptionAddRs", typeof(UIEventSubscriptionAddRsType))]
        [System.Xml.Serialization.XmlElement("UIEventSubscriptionQueryRs", typeof(UIEventSubscriptionQueryRsType))]
        [System.Xml.Serialization.XmlElement("UIExtensionSubscriptionAddRs", typeof(UIExtensionSubscriptionAddRsType))]
        [System.Xml.Serialization.XmlElement("UIExtensionSubscriptionQueryRs", typeof(UIExtensionSubscriptionQueryRsType))]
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
