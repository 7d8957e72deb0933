/*
 * Pairs a culture ID with the option item's name in that culture; both are required members of the
 * contract.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Cultures;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "OptionItemLocaleConstraints" )]
    public class OptionItemLocaleConstraints
    {
        [DataMember( IsRequired = true )]
        public string CultureID = string.Empty;
        [DataMember( IsRequired = true )]
        public string Name = string.Empty;
    }
}
