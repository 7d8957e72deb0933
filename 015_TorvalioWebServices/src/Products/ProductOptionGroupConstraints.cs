/*
 * Links a product to an option group through the required OptionGroupID and DefaultCulture, plus a
 * UseStock flag and, optionally, the full OptionGroupConstraints. OptionGroup stays null unless
 * set, so readers should not assume it is filled.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using Torvalio.WebServices.Cultures;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductOptionGroupConstraints" )]
    public class ProductOptionGroupConstraints
    {
        [DataMember( IsRequired = true )]
        public string OptionGroupID = String.Empty;

        [DataMember( IsRequired = true )]
        public CultureConstraints DefaultCulture;

        [DataMember]
        public bool UseStock;

        [DataMember]
        public OptionGroupConstraints OptionGroup;
    }
}
