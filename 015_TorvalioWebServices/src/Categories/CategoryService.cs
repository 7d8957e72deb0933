/*
 * Serves the category list operation. ListCategories authenticates the ticket, converts the search
 * filter, and loads the Culture named by CultureID. It then searches the categories under the
 * given RootID and maps each result through ConvertCategoryToConstraints. The same culture object
 * is passed to both the search and the mapping, so both use the culture named in the request.
 * Errors are logged and reported in ErrorMessage rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Categories;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.Base;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using Torvalio.Base.Domain;

namespace Torvalio.WebServices.Categories
{
    public class CategoryService : ICategoryService
    {
        /// <summary>
        /// Copies fields one to one, except MetaDescription and MetaKeyword, which come from the
        /// category's culture-taking getters using the culture passed in.
        /// </summary>
        private CategoryConstraints ConvertCategoryToConstraints( Category category, Culture culture )
        {
            CategoryConstraints result = new CategoryConstraints();
            result.CategoryID = category.CategoryID;
            result.CategoryListLayoutPath = category.CategoryListLayoutPath;
            result.Description = category.Description;
            result.DiscountGroupID = category.DiscountGroupID;
            result.ImageFile = category.ImageFile;
            result.IsEnabled = category.IsEnabled;
            result.MetaDescription = category.GetMetaDescription( culture );
            result.MetaKeyword = category.GetMetaKeyword( culture );
            result.Name = category.Name;
            result.Other1 = category.Other1;
            result.Other2 = category.Other2;
            result.Other3 = category.Other3;
            result.Other4 = category.Other4;
            result.Other5 = category.Other5;
            result.ParentCategoryID = category.ParentCategoryID;
            result.ProductListLayoutPath = category.ProductListLayoutPath;
            result.RootID = category.RootID;
            result.SortOrder = category.SortOrder;
            result.UrlName = category.UrlName;
            result.IsAnchor = category.IsAnchor;
            result.ImageAlt = category.ImageAlt;
            result.ImageTitle = category.ImageTitle;
            result.IsShowNewArrival = category.IsShowNewArrival;
            result.NewArrivalAmount = category.NewArrivalAmount;
            return result;
        }
        public CategoryListResponseMessage ListCategories( CategoryListRequestMessage ListMessage )
        {
            CategoryListResponseMessage result = new CategoryListResponseMessage();
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                result.ErrorMessage = "Error: Authentication is failed.";
                return result;
            }

            try
            {
                SearchFilter filter =
                    SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );

                // The culture is looked up once per request and reused for every category below.
                Culture culture = DataAccessContext.CultureRepository.GetOne( ListMessage.CultureID );

                // Unlike the affiliate and commission searches, this call receives no start or end
                // index, only the culture, the literal "CategoryID", the converted filter and
                // RootID.
                IList<Category> rootCategory =
                    DataAccessContext.CategoryRepository.SearchCategoryByRootID( culture, "CategoryID", filter, ListMessage.RootID );

                // The list is created before the loop, so a failing conversion leaves the
                // categories mapped so far in the response, together with the error message.
                result.Categories = new List<CategoryConstraints>();
                foreach ( Category category in rootCategory )
                {
                    result.Categories.Add( ConvertCategoryToConstraints( category, culture ) );
                }
            }
            catch ( Exception ex )
            {
                // Exceptions from the lookup, the search or the mapping are logged and replaced by
                // a generic message.
                WebUtilities.LogError( ex );

                result.ErrorMessage = "Error: Cannot get categories from repository";
            }
            return result;
        }
    }
}
