/*
 * Response for ListCategories. Categories stays null when the ticket check fails, and a non-empty
 * ErrorMessage marks any failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Categories
{
    [DataContract( Name = "CategoryListResponseMessage" ), Serializable]
    public class CategoryListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<CategoryConstraints> Categories;
    }
}
