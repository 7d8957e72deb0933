<%@ Page Language="C#" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="~/Components/Header.ascx" %>
<html><body>
<uc:Header ID="uxHeader" runat="server" />
</body></html>
