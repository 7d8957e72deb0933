/*
 * Renders a standard postback button inside two nested div elements, with the outer class taken
 * from CssClassBegin and the inner class from CssClassEnd. It can also clear the button's caption.
 * Its settings are kept in ViewState, so they persist across postbacks. The constructor hooks
 * Control_Load. When OnClickGoTo is Top, Control_Load rewrites OnClientClick to call
 * gotoContentTop() before the button renders.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace Torvalio.WebUI.ServerControls
{
    [System.Web.UI.ToolboxData( "<{0}:AdvanceButton runat=\"server\"></{0}:AdvanceButton>" )]
    [DefaultProperty( "Text" )]
    public class AdvanceButton : System.Web.UI.WebControls.Button, System.Web.UI.IPostBackEventHandler
    {
        /// <summary>
        /// An unset class is written as class=''. Text is cleared on the control itself, not only
        /// in the rendered output, before the base button renders.
        /// </summary>
        protected override void Render( System.Web.UI.HtmlTextWriter writer )
        {
            writer.Write( string.Format( "<div class='{0}'><div class='{1}'>", CssClassBegin, CssClassEnd ) );

            if ( !ShowText ) Text = "";

            base.Render( writer );

            writer.Write( "</div></div>" );
        }

        /// <summary>
        /// Runs during Load. With OnClickGoTo Top it overwrites any OnClientClick set earlier. With
        /// None it leaves OnClientClick unchanged.
        /// </summary>
        protected void Control_Load( Object sender, EventArgs e )
        {
            if ( OnClickGoTo == Position.Top )
            {
                OnClientClick = "gotoContentTop();";
            }
        }

        #region Properties
        public string CssClassBegin
        {
            get
            {
                if ( ViewState["CssClassBegin"] != null ) return (string) ViewState["CssClassBegin"];
                return string.Empty; ;
            }
            set { ViewState["CssClassBegin"] = value; }
        }

        public string CssClassEnd
        {
            get
            {
                if ( ViewState["CssClassEnd"] != null ) return (string) ViewState["CssClassEnd"];
                return string.Empty;
            }
            set { ViewState["CssClassEnd"] = value; }
        }

        public Position OnClickGoTo
        {
            get
            {
                if ( ViewState["OnClickGoTo"] != null ) return (Position) ViewState["OnClickGoTo"];
                return Position.None;
            }
            set { ViewState["OnClickGoTo"] = value; }
        }

        public bool ShowText
        {
            get
            {
                // An unset ShowText counts as true, so the caption shows unless it is explicitly
                // turned off.
                if ( ViewState["ShowText"] == null ) return true;
                return (bool) ViewState["ShowText"];
            }
            set { ViewState["ShowText"] = value; }
        }

        #endregion
        #region Constructors

        public AdvanceButton()
        {
            this.Load += new EventHandler( Control_Load );
        }

        #endregion
    }
}
