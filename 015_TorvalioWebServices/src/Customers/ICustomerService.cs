/*
 * WCF contract with two list operations that use identical request and response message types.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Customers
{
    [ServiceContract( Name = "ICustomerService" )]
    public interface ICustomerService
    {
        [OperationContract]
        CustomerListResponseMessage ListCustomers( CustomerListRequestMessage ListMessage );

        /// <summary>
        /// Same signature as ListCustomers, so callers tell the two apart only by operation name.
        /// </summary>
        [OperationContract]
        CustomerListResponseMessage ListWholesales( CustomerListRequestMessage ListMessage );
    }
}
