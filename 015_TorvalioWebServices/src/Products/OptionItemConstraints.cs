/*
 * Carries one option item as a WCF data contract, linked to its group by OptionGroupID.
 * OptionItemType, a PriceType that starts as Price, sits beside three adjustments: PriceToAdd as a
 * decimal, and PercentageChange and WeightToAdd as doubles, all zero unless set. The IDs, culture
 * and type are required members, and Locales stays null when omitted.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.Cultures;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "OptionItemConstraints" )]
    public class OptionItemConstraints
    {
        [DataMember( IsRequired = true )]
        public string OptionItemID = string.Empty;
        [DataMember( IsRequired = true )]
        public string OptionGroupID = string.Empty;
        [DataMember( IsRequired = true )]
        public CultureConstraints DefaultCulture;
        [DataMember( IsRequired = true )]
        public OptionItem.PriceType OptionItemType = OptionItem.PriceType.Price;
        [DataMember]
        public decimal PriceToAdd = 0;
        [DataMember]
        public double PercentageChange = 0;
        [DataMember]
        public double WeightToAdd = 0;
        [DataMember]
        public string ImageFile = string.Empty;
        [DataMember]
        public IList<OptionItemLocaleConstraints> Locales;
    }
}
