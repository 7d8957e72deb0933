/*
 * Static catalog helpers backed by store configuration and the current HTTP session.
 * Items-per-page values for product, category and department lists are kept per user in session,
 * under the setting name plus "_ItemsPerPage". When no value is stored, they fall back to the
 * first configured option. List view and sort field are plain session entries, and the stock, mode
 * and discount checks read store settings on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using Torvalio;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.WebUI;


namespace Torvalio
{
    public static class CatalogUtilities
    {
        private static string GetItemsPerPageSession( string configName )
        {
            // The fallback isn't written to session, so the first configured option is returned
            // until a setter stores a choice. An empty option list makes list[0] throw.
            if( HttpContext.Current.Session[configName + "_ItemsPerPage"] == null )
            {
                string[] list = DataAccessContext.Configurations.GetValueList( configName );
                return list[0];
            }
            else
            {
                return (string) HttpContext.Current.Session[configName + "_ItemsPerPage"];
            }
        }
        private static void SetItemsPerPageSession( string configName, string value )
        {
            HttpContext.Current.Session[configName + "_ItemsPerPage"] = value;
        }

        /// <summary>
        /// Read from the RetailPriceMode setting on every access.
        /// </summary>
        public static bool IsRetailMode
        {
            get
            {
                return DataAccessContext.Configurations.GetBoolValue( "RetailPriceMode" );
            }
        }

        public static string ProductItemsPerPage
        {
            get
            {
                return GetItemsPerPageSession( "ProductItemsPerPage" );
            }
            set
            {
                SetItemsPerPageSession( "ProductItemsPerPage", value );
            }
        }

        public static string ProductListView
        {
            get
            {
                // Null until a value is set for this session.
                return (string) HttpContext.Current.Session["ProductListView"];
            }
            set
            {
                HttpContext.Current.Session["ProductListView"] = value;
            }
        }

        public static string CategoryItemsPerPage
        {
            get
            {
                return GetItemsPerPageSession( "CategoryItemsPerPage" );
            }
            set
            {
                SetItemsPerPageSession( "CategoryItemsPerPage", value );
            }
        }
        public static string DepartmentItemsPerPage
        {
            get
            {
                return GetItemsPerPageSession( "DepartmentItemsPerPage" );
            }
            set
            {
                SetItemsPerPageSession( "DepartmentItemsPerPage", value );
            }
        }

        public static string CatalogSortField
        {
            get
            {
                return (string) HttpContext.Current.Session["CatalogSortField"];
            }
            set
            {
                HttpContext.Current.Session["CatalogSortField"] = value;
            }
        }



        public static bool IsOutOfStock( object currentStock, object useInventory )
        {
            if( DataAccessContext.Configurations.GetBoolValue( "UseStockControl" ) &&
                Convert.ToBoolean( useInventory ) )
            {
                // Stock counts only when stock control is on and the product uses inventory. Stock
                // at or below OutOfStockValue is out, e.g. with threshold 0, stock 0 gives true
                // and stock 1 gives false.
                if( Convert.ToInt32( currentStock ) <= DataAccessContext.Configurations.GetIntValue( "OutOfStockValue" ) )
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public static bool IsCatalogMode()
        {
            if( DataAccessContext.Configurations.GetBoolValue( "IsCatalogMode" ) )
                return true;
            else
                return false;
        }

        public static bool GetQuantityDiscountByProductID( object productDiscountGroupID, object categoryIDList )
        {
            string groupID = "0";
            // categoryIDList must be an IList<string>, or the cast throws.
            IList<string> categoryList = (IList<string>) categoryIDList;
            // A non-empty product group other than "0" is used first. Otherwise the first
            // category's group is used, and with no categories "0" is checked.
            if( !String.IsNullOrEmpty( productDiscountGroupID.ToString() ) && productDiscountGroupID.ToString() != "0" )
                groupID = productDiscountGroupID.ToString();
            else
            {
                if( categoryList.Count > 0 )
                {
                    groupID = ( (BaseCategory) DataAccessContext.CategoryRepository.GetOne( StoreContext.Culture, categoryList[0].ToString() ) ).DiscountGroupID.ToString();

                }
            }
            return DiscountGroup.HasDiscountRule( groupID );
        }
    }
}
