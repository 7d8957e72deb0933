/*
 * WCF contract with one operation that answers a department list request with a department list
 * response.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Departments
{
    [ServiceContract( Name = "IDepartmentService" )]
    public interface IDepartmentService
    {
        [OperationContract]
        DepartmentListResponseMessage ListDepartments( DepartmentListRequestMessage ListMessage );
    }
}
