/*
 * Request for ListGiftCertificates; SearchFilter supplies the filter together with the StartIndex
 * and EndIndex that bound the returned page.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.GiftCertificates
{
    [DataContract( Name = "GiftCertificateListRequestMessage" )]
    public class GiftCertificateListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
