/*
 * Holds one culture's product text: CultureID, Name, and short and long descriptions. All four are
 * required, so a message missing any of them fails to deserialize. CultureID defaults to "0" in
 * objects built in code.
 */
using System;
using Torvalio.Domain.Products;
using System.Runtime.Serialization;
using Torvalio.Domain;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductLocaleConstraints" )]
    public class ProductLocaleConstraints
    {
        [DataMember( IsRequired = true )]
        public string CultureID = "0";

        [DataMember( IsRequired = true )]
        public string Name = String.Empty;

        [DataMember( IsRequired = true )]
        public string ShortDescription = String.Empty;

        [DataMember( IsRequired = true )]
        public string LongDescription = String.Empty;
    }
}
