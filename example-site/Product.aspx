<%@ Page Language="C#" %>
<%@ Import Namespace="Torvalio" %>
<%@ Import Namespace="Torvalio.Domain" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<% Torvalio.Domain.Products.Product product = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, Request.QueryString[ "ProductID" ], new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() ); %>
<html><body>
<p>Page: <%= Request.FilePath %>?<%= Request.QueryString %></p>
<h1>Product: <%= product.Name %></h1>
<p>Link: <%= ResolveUrl( UrlManager.GetProductUrl( product.ProductID, product.UrlName ) ) %></p>
</body></html>
