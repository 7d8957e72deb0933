/*
 * Links a product kit group to a culture with a sort position. CultureID and ProductKitGroupID are
 * required in messages, and SortOrder is optional.
 */
using System.Runtime.Serialization;
using System.Web;
using System.Web.UI;

namespace Torvalio.WebServices.Products
{
    [DataContract(Name = "ProductKitConstraints")]
    public class ProductKitConstraints
    {
        [DataMember(IsRequired = true)]
        public string CultureID = "0";
        [DataMember(IsRequired = true)]
        public string ProductKitGroupID = string.Empty;
        [DataMember]
        public int SortOrder = 0;

    }

}
