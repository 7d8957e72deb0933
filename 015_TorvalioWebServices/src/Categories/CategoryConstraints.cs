/*
 * Full category contract: the base fields, plus the required CategoryID and ParentCategoryID that
 * identify the category and its parent, and its own category list layout path.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Categories
{
    [DataContract(Name = "CategoryConstraints"), Serializable]
    public class CategoryConstraints : BaseCategoryConstraints
    {
        [DataMember( IsRequired = true )]
        public string CategoryID;
        [DataMember( IsRequired = true )]
        public string ParentCategoryID;
        [DataMember]
        public string CategoryListLayoutPath;
    }
}
