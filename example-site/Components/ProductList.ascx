<%@ Control Language="C#" Inherits="Torvalio.WebUI.Products.BaseProductListControl" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<script runat="server">
    // The first ten products the page's DataRetriever gives, by SKU.
    protected void Page_Load( object sender, EventArgs e )
    {
        int howManyItems;
        uxProductRepeater.DataSource = DataRetriever( StoreContext.Culture, "Sku", 0, 9, UserDefinedParameters, out howManyItems );
        uxProductRepeater.DataBind();
    }
</script>
<h2>[$Products]</h2>
<ul class="ProductList">
<asp:Repeater ID="uxProductRepeater" runat="server"><ItemTemplate>
<li><%# Eval( "Name" ) %> (<%# Eval( "Sku" ) %>)</li>
</ItemTemplate></asp:Repeater>
</ul>
