/*
 * Currency list request: the inherited ticket plus a required SearchFilter that supplies the
 * criteria and the StartIndex/EndIndex range.
 */
using System.Runtime.Serialization;
using System.Web;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Currencies
{
    [DataContract(Name = "CurrencyListRequestMessage")]
    public class CurrencyListRequestMessage : RequestMessage
    {
        [DataMember(IsRequired = true)]
        public SearchFilterConstraints SearchFilter;
    }
}
