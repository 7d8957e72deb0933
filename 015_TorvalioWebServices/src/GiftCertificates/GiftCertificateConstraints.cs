/*
 * Wire contract for one gift certificate as GiftCertificateService returns it. The code, product
 * ID, order item ID and URL parameter are IsRequired, so incoming data without them fails
 * deserialization.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.GiftCertificates
{
    [DataContract( Name = "GiftCertificateConstraints" )]
    public class GiftCertificateConstraints
    {
        [DataMember( IsRequired = true )]
        public string GiftCertificateCode;
        [DataMember( IsRequired = true )]
        public string ProductID;
        [DataMember( IsRequired = true )]
        public string OrderItemID;
        [DataMember()]
        public decimal GiftValue;
        [DataMember()]
        public decimal RemainValue;
        [DataMember( IsRequired = true )]
        public string UrlParameter;
        [DataMember()]
        public string Recipient;
        [DataMember()]
        public string PersonalNote;
        [DataMember()]
        public bool IsExpirable;
        /// <summary>
        /// The service sets this for every certificate, whatever IsExpirable says, so callers
        /// should read the two together.
        /// </summary>
        [DataMember()]
        public System.DateTime ExpireDate;
        [DataMember()]
        public bool NeedPhysical;
        [DataMember()]
        public bool IsActive;
    }
}
