<%@ Page Language="C#" MasterPageFile="~/Mobile/Mobile.master" %>
<asp:Content ContentPlaceHolderID="uxPlaceHolder" runat="server"><h1>[$Welcome]</h1></asp:Content>
