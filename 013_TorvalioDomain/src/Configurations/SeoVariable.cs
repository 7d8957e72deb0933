/*
 * Lists the bracketed placeholder tokens available for product, category and department SEO text,
 * and fills them in. Each Replace method swaps the tokens for the entity's fields and for the
 * culture's SiteName configuration value. The token lists and the replacement calls use the same
 * spelling, including [CatgoryParentList], so each listed token is one that gets replaced.
 */
using System;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Configurations
{
    public static class SeoVariable
    {
        private const string ProductVariable = "[ProductSKU], [ProductName], [ProductShortDescription], [SiteName]";
        private const string CategoryVariable = "[CategoryName], [CatgoryParentList], [CategoryDescription], [SiteName]";
        private const string DepartmentVariable = "[DepartmentName], [DepartmentParentList], [DepartmentDescription], [SiteName]";

        public static string[] GetProductVariable()
        {
            // Trim works only on the ends of the whole string, so each item after the first keeps
            // a leading space: "[ProductSKU]", " [ProductName]", " [ProductShortDescription]", "
            // [SiteName]".
            return ProductVariable.Trim().Split(',');
        }

        public static string[] GetCategoryVariable()
        {
            return CategoryVariable.Trim().Split( ',' );
        }

        public static string[] GetDepartmentVariable()
        {
            return DepartmentVariable.Trim().Split( ',' );
        }

        /// <summary>
        /// String.Replace is ordinal and case-sensitive, so only tokens written exactly as listed
        /// are replaced and other bracketed text is left untouched.
        /// </summary>
        public static string ReplaceProductVariable( Product product, Culture culture, string content )
        {
            // The site name is read for the given culture ID through
            // DataAccessContext.Configurations on every call.
            content = content.Replace( "[SiteName]", DataAccessContext.Configurations.GetValue(culture.CultureID, "SiteName")  );
            content = content.Replace( "[ProductSKU]", product.Sku );
            content = content.Replace( "[ProductName]", product.Name );
            content = content.Replace( "[ProductShortDescription]", product.ShortDescription );

            return content;
        }

        public static string ReplaceCategoryVariable( Category category, Culture culture, string content )
        {
            content = content.Replace( "[SiteName]", DataAccessContext.Configurations.GetValue( culture.CultureID, "SiteName" ) );
            content = content.Replace( "[CategoryName]", category.Name );
            content = content.Replace( "[CategoryDescription]", category.Description );
            // The parent path text comes from Category.CreateParentCategoryPathList.
            content = content.Replace( "[CatgoryParentList]", category.CreateParentCategoryPathList() );

            return content;
        }

        public static string ReplaceDepartmentVariable( Department department, Culture culture, string content )
        {
            content = content.Replace( "[SiteName]", DataAccessContext.Configurations.GetValue( culture.CultureID, "SiteName" ) );
            content = content.Replace( "[DepartmentName]", department.Name );
            content = content.Replace( "[DepartmentDescription]", department.Description );
            // The parent path text comes from Department.CreateParentDepartmentPathList.
            content = content.Replace( "[DepartmentParentList]", department.CreateParentDepartmentPathList() );

            return content;
        }
    }
}
