/*
 * Request for the states of one country, sent with the session ticket carried by the base request
 * message.
 */
using Torvalio.Shared.WebUI;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.States
{
    [DataContract(Name = "StateListRequestMessage")]
    public class StateListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string CountryCode;
    }
}
