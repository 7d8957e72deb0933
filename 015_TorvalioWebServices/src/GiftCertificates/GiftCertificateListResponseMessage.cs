/*
 * Reply of ListGiftCertificates: one contract per certificate row, with failures reported through
 * the ErrorMessage inherited from ResponseMessage.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.GiftCertificates
{
    [DataContract( Name = "GiftCertificateListResponseMessage" )]
    public class GiftCertificateListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<GiftCertificateConstraints> GiftCertificates;
    }

}
