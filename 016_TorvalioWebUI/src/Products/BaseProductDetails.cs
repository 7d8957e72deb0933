/*
 * Base class for product detail controls. A host assigns the product through CurrentProduct before
 * Load runs. On the first request, Load raises that product's view count and, when the
 * FBLikeButton setting is on, adds Open Graph meta tags to the page head. The image ID, the image
 * paths and the discount group are cached in view state so an override survives postbacks, and the
 * image values fall back to the product's primary image. The remaining helpers support binding
 * price and stock visibility in the markup.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.WebUI.International;
using Torvalio.WebUI.Products;
using Torvalio.WebUI.Users;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.WebUI;

namespace Torvalio.WebUI.Products
{
    public class BaseProductDetails : BaseProductUserControl
    {
        /// <summary>
        /// Set through CurrentProduct. Load and the image properties dereference it, so it must be
        /// assigned before Load runs.
        /// </summary>
        private Product _product;

        public BaseProductDetails()
        {
            Load += BaseProductDetails_Load;
        }

        protected void BaseProductDetails_Load( object sender, EventArgs e )
        {

            // Runs only on the first GET, so postbacks on the same page don't count extra views.
            if( !IsPostBack )
            {
                DataAccessContext.ProductRepository.IncreaseViewCount( _product.ProductID );

                if( ConvertUtilities.ToBoolean( DataAccessContext.Configurations.GetValue( "FBLikeButton" ) ) )
                {
                    HtmlMeta title = new HtmlMeta();
                    title.Attributes.Add( "property", "og:title" );
                    title.Attributes.Add( "content", _product.Name );

                    HtmlMeta type = new HtmlMeta();
                    type.Attributes.Add( "property", "og:type" );
                    type.Attributes.Add( "content", "product" );

                    HtmlMeta image = new HtmlMeta();
                    image.Attributes.Add( "property", "og:image" );
                    // StorefrontUrl is prefixed to the stored regular image path to form the
                    // og:image value.
                    image.Attributes.Add( "content", UrlPath.StorefrontUrl + _product.GetPrimaryProductImage().RegularImage );

                    HtmlMeta poZurl = new HtmlMeta();
                    poZurl.Attributes.Add( "property", "og:url" );
                    poZurl.Attributes.Add( "content", UrlPath.GetDisplayedUrl() );

                    HtmlMeta poZsite = new HtmlMeta();
                    poZsite.Attributes.Add( "property", "og:site_name" );
                    poZsite.Attributes.Add( "content", DataAccessContext.Configurations.GetValue( StoreContext.Culture.CultureID, "SiteName", StoreContext.CurrentStore ) );

                    // Page.Header is null unless the page's head element runs at the server, so
                    // this branch needs such a head.
                    Page.Header.Controls.Add( title );
                    Page.Header.Controls.Add( type );
                    Page.Header.Controls.Add( image );
                    Page.Header.Controls.Add( poZurl );
                    Page.Header.Controls.Add( poZsite );
                }
            }
        }

        public Product CurrentProduct
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
            }
        }

        protected string CurrentProductImageID
        {
            get
            {
                // The first read caches the primary image's ID, and later reads and postbacks
                // return the cached or assigned value.
                if( this.ViewState["CurrentProductImageID"] == null )
                    this.ViewState["CurrentProductImageID"] = _product.GetPrimaryProductImage().ProductImageID;

                return this.ViewState["CurrentProductImageID"].ToString();
            }
            set
            {
                this.ViewState["CurrentProductImageID"] = value;
            }
        }

        /// <summary>
        /// Returns false when prices are hidden, or when the store is outside catalog mode and the
        /// stock is at or below the out-of-stock threshold; in catalog mode stock is ignored.
        /// </summary>
        protected bool VisibleQuantity( int sumStock, bool useInventory )
        {
            if( !IsAuthorizedToViewPrice() )
                return false;

            if( !CatalogUtilities.IsCatalogMode() && CatalogUtilities.IsOutOfStock( sumStock, useInventory ) )
                return false;
            return true;
        }

        /// <summary>
        /// The container must implement IDataItemContainer with a Product as its DataItem, or the
        /// casts throw.
        /// </summary>
        protected decimal GetPrice( object container )
        {
            object item = ( (IDataItemContainer) container ).DataItem;
            Product product = (Product) item;
            return product.GetDisplayedPrice( StoreContext.WholesaleStatus );
        }

        /// <summary>
        /// Makes the path app-relative, e.g. "images/a.jpg" becomes "~/images/a.jpg".
        /// </summary>
        protected string ImageUrl( string imageName )
        {
            imageName = "~/" + imageName;
            return imageName;
        }

        protected string SmallImage
        {
            get
            {
                // Uses the same lazy caching as CurrentProductImageID, with the primary image's
                // regular-size path.
                if( this.ViewState["smallImage"] == null )
                    this.ViewState["smallImage"] = _product.GetPrimaryProductImage().RegularImage;

                return this.ViewState["smallImage"].ToString();
            }
            set
            {
                this.ViewState["smallImage"] = value;
            }
        }

        protected string FullImage
        {
            get
            {
                if( this.ViewState["FullImage"] == null )
                    this.ViewState["FullImage"] = _product.GetPrimaryProductImage().LargeImage;

                return this.ViewState["FullImage"].ToString();
            }
            set
            {
                this.ViewState["FullImage"] = value;
            }
        }

        /// <summary>
        /// Holds a string and reads as "0" when unset.
        /// </summary>
        public string DiscountGroupID
        {
            get
            {
                if( this.ViewState["DiscountGroupID"] == null )
                    return "0";
                else
                    return (string) this.ViewState["DiscountGroupID"];
            }
            set
            {
                this.ViewState["DiscountGroupID"] = value;
            }
        }
    }
}
