/*
 * Request for ListDepartments: CultureID selects the culture used for the search and for the meta
 * text, RootID names the tree to search, and SearchFilter carries the filter constraints.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Departments
{
    public class DepartmentListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string CultureID = string.Empty;
        [DataMember( IsRequired = true )]
        public string RootID = string.Empty;
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
