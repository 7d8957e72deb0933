/*
 * Serializable form of a culture. All four members are required on the wire, and the "0", empty
 * and true defaults hold only for instances built with new.
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Cultures
{
    [DataContract(Name = "CultureConstraints")]
    public class CultureConstraints
    {
        [DataMember(IsRequired = true)]
        public string CultureID = "0";
        [DataMember(IsRequired = true)]
        public string Name = string.Empty;
        [DataMember(IsRequired = true)]
        public string Display = string.Empty;
        [DataMember(IsRequired = true)]
        public bool Enabled = true;
    }
}
