/*
 * Holds a product's meta keyword and meta description for one store and culture, identified by the
 * required ProductID, CultureID and StoreID.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;


namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductMetaInformationConstraints" )]
    public class ProductMetaInformationConstraints
    {
        [DataMember( IsRequired = true )]
        public String ProductID = "0";

        [DataMember( IsRequired = true )]
        public String CultureID = "0";

        [DataMember( IsRequired = true )]
        public String StoreID = "0";

        /// <summary>
        /// Each meta text pairs with a UseDefault flag. Objects built in code start with both flags
        /// true and empty text, but a deserialized message that omits the flags leaves them false.
        /// </summary>
        [DataMember]
        public String MetaKeyword = String.Empty;

        [DataMember]
        public String MetaDescription = String.Empty;

        [DataMember]
        public Boolean UseDefaultMetaKeyword = true;

        [DataMember]
        public Boolean UseDefaultMetaDescription = true;
    }
}
