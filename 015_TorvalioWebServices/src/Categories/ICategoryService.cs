/*
 * Declares the WCF service contract for categories, with one operation that takes a category list
 * request and returns a category list response.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.Categories;
#endregion

namespace Torvalio.WebServices.Categories
{
    [ServiceContract( Name = "ICategoryService" )]
    public interface ICategoryService
    {
        [OperationContract]
        CategoryListResponseMessage ListCategories( CategoryListRequestMessage ListMessage );
    }
}
