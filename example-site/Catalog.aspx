<%@ Page Language="C#" %>
<%@ Import Namespace="Torvalio" %>
<%@ Import Namespace="Torvalio.Domain" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<% Torvalio.Domain.Products.Category category = DataAccessContext.CategoryRepository.GetOne( StoreContext.Culture, Request.QueryString[ "CategoryID" ] ); %>
<html><body>
<p>Page: <%= Request.FilePath %>?<%= Request.QueryString %></p>
<h1>Category: <%= category.Name %></h1>
<p>Link: <%= ResolveUrl( UrlManager.GetCategoryUrl( category.CategoryID, category.UrlName ) ) %></p>
</body></html>
