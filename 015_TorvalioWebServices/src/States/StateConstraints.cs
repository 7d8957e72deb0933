/*
 * Serializable state record whose CountryCode and StateCode are both required in messages.
 * SortOrder and Enabled deserialize as 0 and false when absent.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.States
{
    [DataContract(Name = "StateConstraints")]
    public class StateConstraints
    {
        # region Public Copy Properties

        [DataMember(IsRequired = true)]
        public string CountryCode;
        [DataMember(IsRequired = true)]
        public string StateCode;
        [DataMember]
        public string StateName;
        [DataMember]
        public int SortOrder;
        [DataMember]
        public bool Enabled;
        # endregion
    }
}
