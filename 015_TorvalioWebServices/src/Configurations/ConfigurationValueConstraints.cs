/*
 * Carries one stored value of a configuration for a culture and store. Every member is required on
 * the wire, and the "0" and empty defaults apply only to instances created with new.
 */
using System.Runtime.Serialization;
using System.Web;
using System.Web.UI;

namespace Torvalio.WebServices.Configurations
{
    [DataContract(Name = "ConfigurationValueConstraints")]
    public class ConfigurationValueConstraints
    {
        [DataMember(IsRequired = true)]
        public string CultureID = "0";
        [DataMember(IsRequired = true)]
        public string ItemValue = string.Empty;
        [DataMember(IsRequired = true)]
        public string StoreID = "0";
    }

}
