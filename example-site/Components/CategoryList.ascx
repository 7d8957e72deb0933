<%@ Control Language="C#" Inherits="Torvalio.WebUI.Products.BaseCategoryListControl" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<%@ Import Namespace="Torvalio.Domain" %>
<script runat="server">
    // The enabled categories under ParentCategoryID (the root ones by default).
    protected void Page_Load( object sender, EventArgs e )
    {
        uxCategoryRepeater.DataSource = DataAccessContext.CategoryRepository.GetByParentID(
            StoreContext.Culture, ParentCategoryID, "SortOrder", BoolFilter.ShowTrue );
        uxCategoryRepeater.DataBind();
    }
</script>
<h2>[$Categories]</h2>
<ul class="CategoryList">
<asp:Repeater ID="uxCategoryRepeater" runat="server"><ItemTemplate>
<li><%# Eval( "Name" ) %></li>
</ItemTemplate></asp:Repeater>
</ul>
