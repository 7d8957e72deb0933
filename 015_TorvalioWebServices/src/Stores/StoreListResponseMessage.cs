/*
 * Response holding the converted stores. When authentication or the repository call fails, Stores
 * stays null and ErrorMessage explains why.
 */
using System.Collections.Generic;
using Torvalio.Shared.WebUI;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Stores
{
    [DataContract(Name = "StoreListResponseMessage")]
    public class StoreListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<StoreConstraints> Stores;
    }
}
