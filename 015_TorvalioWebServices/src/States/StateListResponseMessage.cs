/*
 * Response listing the states found for a country. On failure, States may stay null and the
 * inherited ErrorMessage is set.
 */
using System.Collections.Generic;
using Torvalio.Shared.WebUI;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.States
{
    [DataContract(Name = "StateListResponseMessage")]
    public class StateListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<StateConstraints> States;
    }
}
