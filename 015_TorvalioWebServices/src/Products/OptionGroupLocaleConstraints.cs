/*
 * Carries one culture's text for an option group: a CultureID and a Name, both required in
 * incoming messages, and an optional DisplayText that arrives as null when omitted.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "OptionGroupLocaleConstraints" )]
    public class OptionGroupLocaleConstraints
    {
        [DataMember( IsRequired = true )]
        public string CultureID = "0";

        [DataMember( IsRequired = true )]
        public string Name = String.Empty;

        [DataMember]
        public string DisplayText = String.Empty;
    }
}
