<%@ Page Language="C#" %>
<%@ Import Namespace="Torvalio" %>
<%@ Import Namespace="Torvalio.Domain" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<% Torvalio.Domain.Contents.Content content = DataAccessContext.ContentRepository.GetOne( StoreContext.Culture, Request.QueryString[ "ContentID" ] ); %>
<html><body>
<p>Page: <%= Request.FilePath %>?<%= Request.QueryString %></p>
<h1>Content: <%= content.Title %></h1>
<p>Link: <%= ResolveUrl( UrlManager.GetContentUrl( content.ContentID, content.UrlName ) ) %></p>
</body></html>
