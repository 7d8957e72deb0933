/*
 * Reply of ListDepartments, holding one contract per department found, with failures reported
 * through the ErrorMessage inherited from ResponseMessage.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Departments
{
    [DataContract( Name="DepartmentListResponseMessage" )]
    public class DepartmentListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<DepartmentConstraints> Departments;
    }
}
