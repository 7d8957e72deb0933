/*
 * WCF contract for products: one list operation, plus add, update and delete operations that each
 * return a plain ResponseMessage.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Products
{
    [ServiceContract( Name = "IProductService" )]
    public interface IProductService
    {
        [OperationContract]
        ProductListResponseMessage ListProducts( ProductListRequestMessage ListMessage );

        [OperationContract]
        ResponseMessage AddProducts( ProductSaveRequestMessage AddMessage );

        /// <summary>
        /// Takes the same ProductSaveRequestMessage type as AddProducts, so only the operation name
        /// separates the two.
        /// </summary>
        [OperationContract]
        ResponseMessage UpdateProducts( ProductSaveRequestMessage UpdateMessage );

        [OperationContract]
        ResponseMessage DeleteProducts( ProductDeleteRequestMessage DeleteMessage );
    }
}
