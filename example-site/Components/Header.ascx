<%@ Control Language="C#" Inherits="Torvalio.WebUI.BaseControls.BaseLayoutControl" %>
<div class="Header">[$SiteTitle]</div>
