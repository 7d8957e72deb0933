/*
 * Customer list request: the inherited ticket plus a required SearchFilter. An incoming message
 * without that member fails deserialization.
 */
using System.Runtime.Serialization;
using System.Web;

using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Customers
{
    [DataContract(Name = "CustomerListRequestMessage")]
    public class CustomerListRequestMessage : RequestMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public SearchFilterConstraints SearchFilter;
        #endregion

    }
}
