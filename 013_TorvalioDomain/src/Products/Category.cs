/*
 * A concrete category in a tree linked by ParentCategoryID. Path, breadcrumb and visibility
 * methods walk up the tree one CategoryRepository lookup at a time. The path and visibility walks
 * stop at RootID or "0", while the breadcrumb stops only at "0". Clone also copies the locale
 * collection. The meta helpers take a per-culture template configured for the current store,
 * substitute category variables with SeoVariable, and use the result only when the locale's own
 * text is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LumenWorks.Framework.IO.Csv;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Configurations;

namespace Torvalio.Domain.Products
{
    /// <summary>
    /// Adds nothing to BaseCategoryLocale; it is the concrete type that GetLocales expects from the
    /// repository.
    /// </summary>
    public class CategoryLocale : BaseCategoryLocale
    {
        public CategoryLocale()
        {
        }
    }

    public class Category : BaseCategory
    {
        private string _categoryID = "0";
        private string _parentCategoryID = "0";
        private string _categoryListLayoutPath = String.Empty;

        /// <summary>
        /// A linear search by CategoryID. When nothing matches, the out value is a new Category in
        /// the given culture and the method returns false.
        /// </summary>
        private bool GetCategoryInList( Culture culture, IList<Category> categoryList, string categoryID, out Category category )
        {
            foreach (Category item in categoryList)
            {
                if (item.CategoryID == categoryID)
                {
                    category = item;
                    return true;
                }
            }

            category = new Category( culture );
            return false;
        }

        /// <summary>
        /// Recursive: the category must belong to rootID and be enabled, and so must every ancestor
        /// up to the one whose parent is rootID. Any disabled ancestor, or one from another root,
        /// makes the result false.
        /// </summary>
        private bool IsParentCategoryVisible( Category category, string rootID, Culture culture )
        {
            if (category.RootID == rootID)
            {
                if (category.IsEnabled)
                {
                    if (category.ParentCategoryID != rootID)
                    {
                        Category parentCategory = DataAccessContext.CategoryRepository.GetOne( culture, category.ParentCategoryID );
                        if (IsParentCategoryVisible( parentCategory, rootID, culture ))
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up from the parent and prepends each name with " &gt;&gt; " until the parent is
        /// RootID or "0". A category "Boots" under "Shoes", which sits directly under the root,
        /// gives "Shoes &gt;&gt; Boots".
        /// </summary>
        private string CreateFullCategoryPathWithEndText( string endText )
        {
            string path = endText;
            string rootID = RootID;
            string parentID = ParentCategoryID;
            Category category;

            while (parentID != rootID && parentID != "0")
            {
                category = DataAccessContext.CategoryRepository.GetOne( DefaultCulture, parentID );
                if (category != null)
                {
                    path = category.Name + " >> " + path;
                    parentID = category.ParentCategoryID;
                }
            }

            return path;
        }

        public Category( Culture defaultCulture )
            : base( defaultCulture )
        {
        }

        public Category()
            : base()
        {
        }

        public static Category Null
        {
            get { return NullCategory.Instance; }
        }

        public string CategoryID
        {
            get { return _categoryID; }
            set { _categoryID = value; }
        }

        public string ParentCategoryID
        {
            get { return _parentCategoryID; }
            set { _parentCategoryID = value; }
        }

        public string CategoryListLayoutPath
        {
            get { return _categoryListLayoutPath; }
            set { _categoryListLayoutPath = value; }
        }

        /// <summary>
        /// MemberwiseClone would share the locale collection, so it is cloned separately; this lets
        /// the copy's texts change without touching the original.
        /// </summary>
        public override object Clone()
        {
            Category tempCategory = (Category)MemberwiseClone();
            tempCategory._locales = (LocaleCollection<BaseCategoryLocale>)Locales.Clone();
            return tempCategory;
        }

        /// <summary>
        /// Each repository locale is cast to CategoryLocale by the foreach, so an item of any other
        /// type throws InvalidCastException.
        /// </summary>
        public override IList<ILocale> GetLocales()
        {
            List<ILocale> locales = new List<ILocale>();

            foreach (CategoryLocale item in DataAccessContext.CategoryRepository.GetLocales( CategoryID ))
            {
                locales.Add( item );
            }

            return locales;
        }

        public override bool IsParentsEnable()
        {
            if (IsParentCategoryVisible( this, RootID, DefaultCulture ))
                return true;
            else
                return false;
        }

        /// <summary>
        /// A leaf is a category that no item in the list names as its parent; an empty list gives
        /// true.
        /// </summary>
        public bool IsLeafCategory( IList<Category> allCategories )
        {
            foreach (Category item in allCategories)
            {
                if (item.ParentCategoryID == this.CategoryID)
                    return false;
            }

            return true;
        }

        public bool IsLeafCategory()
        {
            return DataAccessContext.CategoryRepository.IsLeaf( CategoryID );
        }

        public string CreateFullCategoryPath()
        {
            return CreateFullCategoryPathWithEndText( Name );
        }

        public string CreateFullCategoryPathParentOnly()
        {
            // With an empty end text the result keeps a trailing separator, for example "Shoes >>
            // "; a category directly under the root gives "".
            return CreateFullCategoryPathWithEndText( "" );
        }

        /// <summary>
        /// Lists ancestors nearest-first, each followed by " - ". "Boots" under "Shoes" gives
        /// "Boots - Shoes - ", the reverse order of CreateFullCategoryPath.
        /// </summary>
        public string CreateParentCategoryPathList()
        {
            string path = String.Empty;
            string rootID = RootID;
            string parentID = ParentCategoryID;
            Category category;

            while (parentID != rootID && parentID != "0")
            {
                category = DataAccessContext.CategoryRepository.GetOne( DefaultCulture, parentID );
                if (category != null)
                {
                    path += category.Name + " - ";
                    parentID = category.ParentCategoryID;
                }
            }

            return path;
        }

        /// <summary>
        /// Builds the list root-first by inserting this category and then each ancestor at index 0.
        /// The walk stops only at parent "0", not at RootID, and each fetched ancestor is cast to
        /// Category.
        /// </summary>
        public override IList<IBaseCategory> GetBreadcrumb()
        {
            IList<IBaseCategory> breadcrumbList = new List<IBaseCategory>();
            breadcrumbList.Insert( 0, this );

            String parentID = ParentCategoryID;
            while (parentID != "0")
            {
                IBaseCategory tempCat = DataAccessContext.CategoryRepository.GetOne( DefaultCulture, parentID );
                breadcrumbList.Insert( 0, tempCat );
                Category tempCategory = ((Category)tempCat);
                parentID = tempCategory.ParentCategoryID;
            }

            return breadcrumbList;
        }

        /// <summary>
        /// Takes the DefaultCategoryMetaDescription template for the culture and the current store,
        /// replaces variables using a freshly loaded copy of this category, and uses it only when
        /// the locale's own description is empty.
        /// </summary>
        public string GetMetaDescription( Culture culture )
        {
            string value = SeoVariable.ReplaceCategoryVariable( DataAccessContext.CategoryRepository.GetOne( culture, CategoryID ), culture,
                DataAccessContext.Configurations.GetValue( culture.CultureID, "DefaultCategoryMetaDescription",
                DataAccessContext.StoreRepository.GetOne( DataAccessContext.StoreRetriever.GetCurrentStoreID() ) ) );

            return GetMetaDescription( culture, value );
        }

        /// <summary>
        /// Same as GetMetaDescription, using the DefaultCategoryMetaKeyword template and the
        /// locale's meta keyword.
        /// </summary>
        public string GetMetaKeyword( Culture culture )
        {
            string value = SeoVariable.ReplaceCategoryVariable( DataAccessContext.CategoryRepository.GetOne( culture, CategoryID ), culture,
                DataAccessContext.Configurations.GetValue( culture.CultureID, "DefaultCategoryMetaKeyword",
                DataAccessContext.StoreRepository.GetOne( DataAccessContext.StoreRetriever.GetCurrentStoreID() ) ) );

            return GetMetaKeyword( culture, value );
        }
    }
}
