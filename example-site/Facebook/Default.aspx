<%@ Page Language="C#" MasterPageFile="~/Facebook/Facebook.master" %>
<asp:Content ContentPlaceHolderID="uxPlaceHolder" runat="server"><h1>[$Welcome]</h1></asp:Content>
