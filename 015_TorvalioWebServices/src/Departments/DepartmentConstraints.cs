/*
 * Wire contract for one department, extending the shared category fields of
 * BaseCategoryConstraints with its own ID, parent ID and list layout path. Both ID members are
 * IsRequired, so incoming data lacking either fails deserialization.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Categories;
using Torvalio.WebServices.Products;
using Torvalio.Domain.Products;

namespace Torvalio.WebServices.Departments
{
    [DataContract( Name="DepartmentConstraints" )]
    public class DepartmentConstraints : BaseCategoryConstraints
    {
        [DataMember( IsRequired = true)]
        public string DepartmentID;
        [DataMember( IsRequired = true)]
        public string ParentDepartmentID;
        [DataMember()]
        public string DepartmentListLayoutPath;
    }
}
