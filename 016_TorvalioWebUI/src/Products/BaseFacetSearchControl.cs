/*
 * Base control for faceted product search. It reads the active filters from the query string:
 * price bounds, category by ID or URL name, department ("dep"), manufacturer ("manu") and
 * specification values. Every query key outside those reserved names counts as a specification
 * name. GetAllSpecKey collects these names and GetSpecItemValueList resolves them to specification
 * values. IsFacetedVisible shows the search only on a catalog page for a category that is an
 * anchor, when the store enables faceted search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.WebAppLib;
using Torvalio.WebUI.Products;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebUI.Products
{
    public class BaseFacetSearchControl : International.BaseLanguageUserControl
    {
        private bool IsCategoryList()
        {
            // Despite the double negative, this returns true only when the URL contains
            // "catalog.aspx" in any letter case and the category ID converts to a number above 0.
            // For example, Catalog.aspx?CategoryID=12 gives true and CategoryID=0 gives false.
            if ( !( !Request.Url.AbsoluteUri.ToLower().Contains( "catalog.aspx" ) || ConvertUtilities.ToInt32( CurrentCategoryID ) <= 0 ) )
                return true;
            else
                return false;
        }

        public string MinPrice
        {
            get
            {
                if ( Request.QueryString["MinPrice"] == null )
                    return string.Empty;
                else
                    return Request.QueryString["MinPrice"];
            }
        }

        public string MaxPrice
        {
            get
            {
                if ( Request.QueryString["MaxPrice"] == null )
                    return string.Empty;
                else
                    return Request.QueryString["MaxPrice"];
            }
        }

        public string CurrentCategoryID
        {
            get
            {
                // A CategoryID in the query string takes precedence. Only without one is the
                // category looked up by its URL name.
                string id = Request.QueryString["CategoryID"];
                if ( !string.IsNullOrEmpty( id ) )
                {
                    return id;
                }
                else
                {
                    Category currentCategory = DataAccessContext.CategoryRepository.GetOneByUrlName( StoreContext.Culture, CurrentCategoryName );
                    return currentCategory.CategoryID;
                }
            }

        }

        public string CurrentCategoryName
        {
            get
            {
                if ( Request.QueryString["CategoryName"] == null )
                    return string.Empty;
                else
                    return Request.QueryString["CategoryName"];
            }
        }

        public int PriceStep
        {
            get
            {
                return ConvertUtilities.ToInt32( DataAccessContext.Configurations.GetValue( "PriceNavigationStep", StoreContext.CurrentStore ) );
            }
        }

        public int MaxLevel
        {
            get
            {
                // Reads the store setting under the key "MaximunInterval" as spelled here,
                // converted to an int.
                return ConvertUtilities.ToInt32( DataAccessContext.Configurations.GetValue( "MaximunInterval", StoreContext.CurrentStore ) );
            }
        }

        public Category CurrentCategory
        {
            get
            {
                // Each access queries the repository again, and CurrentCategoryID may query it
                // once more first.
                return DataAccessContext.CategoryRepository.GetOne( StoreContext.Culture, CurrentCategoryID );

            }
        }

        public string[] GetCategoryListwithLeaf()
        {
            return GetCategoryListwithLeaf( CurrentCategoryID );
        }

        public string[] GetCategoryListwithLeaf( string categoryID )
        {
            IList<string> resultList = new List<string>();
            // The repository receives an empty list along with the ID. Its returned list is copied
            // into a new array.
            IList<string> sourceList = DataAccessContext.CategoryRepository.GetLeafFromCategoryID( categoryID, resultList );
            List<string> returnList = new List<string>();

            foreach ( string temp in sourceList )
            {
                returnList.Add( temp );
            }
            return returnList.ToArray();
        }

        public string[] GetDepartmentListWithLeaf()
        {
            string currentDepartmentID = "";
            if ( !string.IsNullOrEmpty( Request.QueryString["dep"] ) )
            {
                currentDepartmentID = Request.QueryString["dep"];
            }
            return GetDepartmentListWithLeaf( currentDepartmentID );
        }

        public string GetManufacturerID()
        {
            string currentManufacturerID = string.Empty;
            if ( !string.IsNullOrEmpty( Request.QueryString["manu"] ) )
            {
                currentManufacturerID = Request.QueryString["manu"];
            }
            return currentManufacturerID;
        }

        public string[] GetDepartmentListWithLeaf( string departmentID )
        {
            IList<string> resultList = new List<string>();

            // An empty or null department ID returns an empty array without querying the
            // repository.
            if ( !string.IsNullOrEmpty( departmentID ) )
            {
                IList<string> parentDepartmentList = new List<string>();
                resultList = DataAccessContext.DepartmentRepository.GetLeafFromDepartmentID( departmentID, parentDepartmentList );
            }

            List<string> returnList = new List<string>();
            foreach ( string temp in resultList )
            {
                returnList.Add( temp );
            }

            return returnList.ToArray();
        }

        public bool IsFacetedVisible()
        {
            if ( IsCategoryList() )
            {
                // && short-circuits, so the category is loaded only when faceted search is enabled
                // for the store.
                return DataAccessContext.Configurations.GetBoolValue( "FacetedSearchEnabled", StoreContext.CurrentStore ) && CurrentCategory.IsAnchor;
            }
            else
                return false;
        }

        public IList<string> GetAllSpecKey()
        {
            string[] allKeys = Request.QueryString.AllKeys;
            string url = string.Empty;
            IList<string> specKeyList = new List<string>();

            for ( int i = 0; i < allKeys.Length; i++ )
            {
                // Reserved names are compared in lower case. For
                // "?CategoryID=5&Color=Red&MinPrice=10" the result is only "Color", with its
                // original casing.
                if ( !allKeys[i].ToLower().Equals( "categoryname" ) && !allKeys[i].ToLower().Equals( "categoryid" ) )
                {
                    if ( allKeys[i].ToLower().Equals( "minprice" ) || allKeys[i].ToLower().Equals( "maxprice" ) || allKeys[i].ToLower().Equals( "cat" ) || allKeys[i].ToLower().Equals( "dep" ) || allKeys[i].ToLower().Equals( "manu" ) )
                    {
                        continue;
                    }
                    specKeyList.Add( allKeys[i] );
                }
            }
            return specKeyList;
        }

        public IList<SpecificationItemValue> GetSpecItemValueList( IList<string> specKeyList, SpecificationItemValue currentSpecItemValue )
        {
            IList<SpecificationItemValue> currentList = new List<SpecificationItemValue>();
            foreach ( string specName in specKeyList )
            {
                string specValue = Request.QueryString[specName];
                // Each key is treated as a specification item name, and its query string value is
                // looked up among that item's values.
                SpecificationItem specItem = DataAccessContext.SpecificationItemRepository.GetOneByName( StoreContext.Culture, specName );

                SpecificationItemValue specItemValue =
                    DataAccessContext.SpecificationItemValueRepository.GetOneBySpecItemIDAndValue( StoreContext.Culture, specItem.SpecificationItemID, specValue );

                currentList.Add( specItemValue );
            }
            // The extra value is appended after the values from the query string, so the list
            // reflects the current filters plus that one.
            currentList.Add( currentSpecItemValue );

            return currentList;
        }

        public IList<SpecificationItemValue> GetSpecItemValueList( IList<string> specKeyList )
        {
            IList<SpecificationItemValue> currentList = new List<SpecificationItemValue>();
            foreach ( string specName in specKeyList )
            {
                string specValue = Request.QueryString[specName];
                SpecificationItem specItem = DataAccessContext.SpecificationItemRepository.GetOneByName( StoreContext.Culture, specName );

                SpecificationItemValue specItemValue =
                    DataAccessContext.SpecificationItemValueRepository.GetOneBySpecItemIDAndValue( StoreContext.Culture, specItem.SpecificationItemID, specValue );

                currentList.Add( specItemValue );
            }

            return currentList;
        }
    }
}
