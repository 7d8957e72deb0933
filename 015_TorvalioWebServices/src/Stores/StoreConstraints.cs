/*
 * Data contract exposing a store's ID, name, URL name and enabled flag to clients. Only StoreID is
 * marked required.
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Stores
{
    [DataContract(Name = "StoreConstraints")]
    public class StoreConstraints
    {
        [DataMember( IsRequired = true )]
        public string StoreID;
        [DataMember]
        public string StoreName;
        [DataMember]
        public string UrlName;
        [DataMember]
        public bool IsEnabled;
    }
}
