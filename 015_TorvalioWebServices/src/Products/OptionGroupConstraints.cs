/*
 * Carries one product option group across the service boundary as a WCF data contract: its ID,
 * default culture, per-culture locale entries and its option items. OptionGroupID, DefaultCulture
 * and Type must appear in incoming messages. The two lists stay null when the sender omits them.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.Cultures;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "OptionGroupConstraints" )]
    public class OptionGroupConstraints
    {
        [DataMember( IsRequired = true )]
        public string OptionGroupID = string.Empty;
        [DataMember( IsRequired = true )]
        public CultureConstraints DefaultCulture;
        [DataMember]
        public IList<OptionGroupLocaleConstraints> Locales;
        [DataMember]
        public IList<OptionItemConstraints> OptionItems;
        /// <summary>
        /// Defaults to Text when the sender leaves the type unset.
        /// </summary>
        [DataMember( IsRequired = true )]
        public OptionGroup.OptionGroupType Type = OptionGroup.OptionGroupType.Text;
    }
}
