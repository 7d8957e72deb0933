/*
 * Request for categories under one root. CultureID names the culture used for the search and for
 * the meta text, RootID is passed to the search, and SearchFilter narrows the results; all three
 * are required.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Categories
{
    [DataContract(Name = "CategoryListRequestMessage"), Serializable]
    public class CategoryListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string CultureID;

        [DataMember( IsRequired = true )]
        public string RootID;

        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
