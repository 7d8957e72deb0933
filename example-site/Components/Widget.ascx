<%@ Control Language="C#" Inherits="Torvalio.WebUI.BaseControls.BaseUserControl" %>
<%@ Import Namespace="Torvalio.WebUI" %>
<%@ Import Namespace="Torvalio.WebUI.Widget" %>
<script runat="server">
    // The code of each enabled widget, as the store's widget settings give it.
    protected void Page_Load( object sender, EventArgs e )
    {
        WidgetDirector director = new WidgetDirector();
        foreach ( WidgetBuilder builder in director.WidgetBuilderSupport )
        {
            director.Construct( builder );
            Widget widget = new Widget( builder.Widget.Name, StoreContext.CurrentStore );
            if ( widget.Enabled )
                uxWidgetLiteral.Text += widget.Code;
        }
    }
</script>
<div class="Widgets"><asp:Literal ID="uxWidgetLiteral" runat="server" /></div>
