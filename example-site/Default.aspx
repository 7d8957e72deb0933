<%@ Page Language="C#" Inherits="Torvalio.WebUI.International.BaseLanguagePage" MasterPageFile="~/Themes/Default/Front.master" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Torvalio" %>
<%@ Import Namespace="Torvalio.Domain" %>
<%@ Import Namespace="Torvalio.Domain.Products" %>
<%@ Import Namespace="Torvalio.Domain.Stores" %>
<%@ Register TagPrefix="tv" Namespace="Torvalio.WebUI.ServerControls" Assembly="Torvalio" %>
<%@ Register TagPrefix="uc" TagName="CategoryList" Src="~/Components/CategoryList.ascx" %>
<%@ Register TagPrefix="uc" TagName="ProductList" Src="~/Components/ProductList.ascx" %>
<%@ Register TagPrefix="uc" TagName="Widget" Src="~/Components/Widget.ascx" %>
<script runat="server">
    // The product list shows the products of the category in the query string.
    protected void Page_Load( object sender, EventArgs e )
    {
        uxProductList.DataRetriever = GetProducts;
        uxProductList.UserDefinedParameters = new object[] { Request.QueryString[ "CategoryID" ] ?? "0" };
    }

    private IList<Product> GetProducts( Culture culture, string sortBy, int startIndex, int endIndex,
        object[] userDefined, out int howManyItems )
    {
        return DataAccessContext.ProductRepository.GetByCategoryID( culture, ( string )userDefined[ 0 ], sortBy,
            startIndex, endIndex, BoolFilter.ShowTrue, out howManyItems, new StoreRetriever().GetCurrentStoreID() );
    }
</script>
<asp:Content ContentPlaceHolderID="uxPlaceHolder" runat="server">
<h1>[$Welcome]</h1>
<uc:CategoryList ID="uxCategoryList" runat="server" />
<uc:ProductList ID="uxProductList" runat="server" />
<uc:Widget ID="uxWidget" runat="server" />
<tv:AdvanceButton ID="uxAddButton" runat="server" Text="[$AddToCart]" CssClassBegin="ButtonLeft" CssClassEnd="ButtonRight" OnClickGoTo="Top" />
<tv:AdvancedLinkButton ID="uxDetailsLink" runat="server" Text="Details" PageName="ProductDetails.ascx" PageQueryString="?ProductID=1"
    StatusBarText="See the product's details" CssClassBegin="LinkLeft" CssClassEnd="LinkRight" />
<tv:Image ID="uxLogoImage" runat="server" ImageUrl="~/Themes/Default/Images/logo.png" MaximumWidth="20px" MaximumHeight="20px" />
<tv:Image ID="uxNoImage" runat="server" DefaultImageUrl="~/Themes/Default/Images/NoImage.png" />
<tv:ImageButton ID="uxCartButton" runat="server" ThemeImageUrl="Images/cart.png" />
</asp:Content>
