/*
 * Serializable contract holding the category fields shared by the category messages;
 * CategoryConstraints adds identity and parent fields on top. RootID and Name are the only
 * required members, so deserialization fails without them. In CategoryService, MetaKeyword and
 * MetaDescription are filled for the requested culture, while the other text fields are copied
 * straight from the domain category.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Categories
{
    [DataContract(Name = "BaseCategoryConstraints"), Serializable]
    public class BaseCategoryConstraints
    {
        [DataMember]
        public string ImageFile;
        [DataMember]
        public string UrlName;
        [DataMember]
        public int SortOrder;
        [DataMember]
        public int DiscountGroupID;
        [DataMember]
        public bool IsEnabled;
        [DataMember]
        public string Other1;
        [DataMember]
        public string Other2;
        [DataMember]
        public string Other3;
        [DataMember]
        public string Other4;
        [DataMember]
        public string Other5;
        [DataMember( IsRequired = true )]
        public string RootID;
        [DataMember]
        public string ProductListLayoutPath;
        [DataMember( IsRequired = true )]
        public string Name;
        [DataMember]
        public string Description;
        [DataMember]
        public string MetaKeyword;
        [DataMember]
        public string MetaDescription;
        [DataMember]
        public bool IsAnchor;
        [DataMember]
        public string ImageAlt;
        [DataMember]
        public string ImageTitle;
        [DataMember]
        public bool IsShowNewArrival;
        [DataMember]
        public int NewArrivalAmount;
    }
}
