<%@ Application Inherits="Torvalio.WebUI.StorefrontApplication" %>
