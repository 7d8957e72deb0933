/*
 * Renders a link button whose click can run client script, a postback, an extra custom script, or
 * any mix of these. Its href can point to a fragment built from a page name and a query string.
 * Properties are kept in ViewState so they survive postbacks. During Load, OnClickGoTo may first
 * replace OnClientClick. Render then wraps the output in two divs and clears Text if ShowText is
 * false. AddAttributesToRender assembles the href, onclick and status-bar mouse handlers before
 * handing off to the base class. The Position enum drives OnClickGoTo here and in AdvanceButton.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace Torvalio.WebUI.ServerControls
{
    [System.ComponentModel.DefaultProperty( "Text" )]
    [System.Web.UI.ToolboxData( "<{0}:AdvanceLinkButton runat=\"server\"></{0}:AdvanceLinkButton>" )]
    public class AdvancedLinkButton :
        System.Web.UI.WebControls.LinkButton, System.Web.UI.IPostBackEventHandler
    {
        #region Properties

        /// <summary>
        /// Text shown in window.status while the pointer is over the link. When it is empty, no
        /// mouse handlers are written.
        /// </summary>
        [System.ComponentModel.Category( "Apperance" )]
        [System.ComponentModel.Description( "The text shown in the browser's status bar." )]
        [System.ComponentModel.DefaultValue( "" )]
        [System.ComponentModel.Bindable( true )]
        public string StatusBarText
        {
            get
            {
                Object obj = ViewState["StatusBarText"];
                if ( obj == null )
                    return String.Empty;
                else
                    return obj.ToString();
            }
            set { ViewState["StatusBarText"] = value; }
        }

        /// <summary>
        /// When non-empty, the href becomes a #fragment built from this value and PageQueryString.
        /// When empty, this class adds no href.
        /// </summary>
        [System.ComponentModel.Description( "Page Name Destination." )]
        [System.ComponentModel.DefaultValue( "" )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.Bindable( true )]
        public string PageName
        {
            get
            {
                Object obj = ViewState["PageName"];
                if ( obj == null )
                    return String.Empty;
                else
                    return obj.ToString();
            }
            set { ViewState["PageName"] = value; }
        }

        /// <summary>
        /// Appended as-is after the rewritten PageName with no separator. It is ignored when
        /// PageName is empty.
        /// </summary>
        [System.ComponentModel.DefaultValue( "" )]
        [System.ComponentModel.Description( "Page Destination QeuryString." )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.Bindable( true )]
        public string PageQueryString
        {
            get
            {
                Object obj = ViewState["PageQueryString"];
                if ( obj == null )
                    return String.Empty;
                else
                    return obj.ToString();
            }
            set { ViewState["PageQueryString"] = value; }
        }

        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.Description( "Set CssClass For Begin Tags." )]
        [System.ComponentModel.DefaultValue( "" )]
        public string CssClassBegin
        {
            get
            {
                if ( ViewState["CssClassBegin"] != null ) return (string) ViewState["CssClassBegin"];
                return String.Empty;
            }
            set { ViewState["CssClassBegin"] = value; }
        }

        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.DefaultValue( "" )]
        [System.ComponentModel.Description( "Set CssClass For End Tags." )]
        public string CssClassEnd
        {
            get
            {
                if ( ViewState["CssClassEnd"] != null ) return (String) ViewState["CssClassEnd"];
                return String.Empty;
            }
            set { ViewState["CssClassEnd"] = value; }
        }

        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( Position.None )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.Description( "Position in page when click." )]
        public Position OnClickGoTo
        {
            get
            {
                if ( ViewState["OnClickGoTo"] != null ) return (Position) ViewState["OnClickGoTo"];
                return Position.None;
            }
            set { ViewState["OnClickGoTo"] = value; }
        }

        /// <summary>
        /// Added to onclick after the postback call, or directly after any OnClientClick script
        /// when DisablePostBack is set. It is written only when the control is enabled and on a
        /// page.
        /// </summary>
        [System.ComponentModel.Description( "Custom OnClick javascript." )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        [System.ComponentModel.Category( "Behavior" )]
        public string CustomAddOnClickScript
        {
            get
            {
                if ( ViewState["CustomAddOnClickScript"] != null ) return (String) ViewState["CustomAddOnClickScript"];
                return String.Empty;
            }
            set { ViewState["CustomAddOnClickScript"] = value; }
        }

        /// <summary>
        /// When true, no postback reference is added to onclick.
        /// </summary>
        [System.ComponentModel.Description( "Disable Postback OnControl." )]
        [System.ComponentModel.DefaultValue( false )]
        [System.ComponentModel.Category( "Behavior" )]
        [System.ComponentModel.Bindable( true )]
        public bool DisablePostBack
        {
            get
            {
                if ( ViewState["DisablePostBack"] != null ) return (bool) ViewState["DisablePostBack"];
                return false;
            }
            set { ViewState["DisablePostBack"] = value; }
        }

        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Disable Show Text.")]
        [System.ComponentModel.DefaultValue (true)]
        [System.ComponentModel.Bindable(true)]
        public bool ShowText
        {
            get
            {
                if (ViewState["ShowText"] == null) return true;
                return (bool) ViewState["ShowText"];
            }
            set
            {
                ViewState["ShowText"] = value;
            }
        }

        #endregion
        #region Constructors

        public AdvancedLinkButton()
        {
            this.Load += new EventHandler( Control_Load );
        }

        #endregion
        #region Method

        /// <summary>
        /// Wraps the output the same way as AdvanceButton: an outer div with CssClassBegin and an
        /// inner div with CssClassEnd. Text is cleared on the control when ShowText is false.
        /// </summary>
        protected override void Render( System.Web.UI.HtmlTextWriter writer )
        {
            writer.Write( string.Format( "<div class='{0}'><div class='{1}'>", CssClassBegin, CssClassEnd ) );

            if ( !ShowText ) Text = string.Empty;
            
            base.Render( writer );

            writer.Write( "</div></div>" );
        }

        /// <summary>
        /// This method adds its own attributes first and then calls the base class, which adds its
        /// attributes afterward.
        /// </summary>
        protected override void AddAttributesToRender( System.Web.UI.HtmlTextWriter writer )
        {
            if ( !String.IsNullOrEmpty( PageName ) )
            {
                // Each case-insensitive match of the pattern is replaced with a comma. For
                // example, PageName 'Catalog.ascx' with PageQueryString 'id=5' gives href
                // '#Catalog,id=5'.
                var regex = new Regex( ".ascx", RegexOptions.IgnoreCase );
                writer.AddAttribute( System.Web.UI.HtmlTextWriterAttribute.Href, string.Format( "#{0}", regex.Replace( PageName, ",") + PageQueryString ) );
            }

            string onClickAttr = "javascript:";
            // A null OnClientClick is treated as an empty script.
            string onclickScript = OnClientClick ?? string.Empty;
            // A terminating semicolon is added so the next script starts as a new statement.
            // Trailing spaces are ignored in the check, so 'a(); ' is left as is, while
            // 'gotoContentTop()' becomes 'gotoContentTop();'.
            if ( onclickScript.Length > 0 && !onclickScript.TrimEnd().EndsWith( ";" ) )
                onclickScript += ";";

            // A disabled control, or one that is not on a page, gets no onclick from this method.
            if ( Enabled && Page != null )
            {
                // With DisablePostBack set, only the client and custom scripts run and the click
                // never posts back.
                onClickAttr += onclickScript;
                // For example, OnClientClick 'gotoContentTop();' with postback enabled gives
                // 'javascript:gotoContentTop();' followed by the postback reference from
                // ClientScript, a __doPostBack call with an empty argument.
                if ( !DisablePostBack )
                    onClickAttr += Page.ClientScript.GetPostBackEventReference( this, "" );

                if ( !String.IsNullOrEmpty( CustomAddOnClickScript ) )
                {
                    // The semicolon separates the postback call from the custom script; without a
                    // postback call the script follows "javascript:" and any OnClientClick script directly.
                    if ( !DisablePostBack )
                        onClickAttr += String.Format( ";{0}", CustomAddOnClickScript );
                    else
                        onClickAttr += String.Format( "{0}", CustomAddOnClickScript );
                }
                // When enabled, onclick is always written, even as a bare "javascript:" if
                // postback is disabled and no client or custom script is set.
                writer.AddAttribute(
                    System.Web.UI.HtmlTextWriterAttribute.Onclick, onClickAttr );
            }

            // On mouse-over the escaped text appears in the status bar and the handler returns
            // true. On mouse-out the status bar is cleared.
            if ( !String.IsNullOrEmpty( StatusBarText ) )
            {
                writer.AddAttribute( "onmouseover",
                                     "javascript:window.status='" + EscapeJavaScript( StatusBarText ) + "';return true;" );
                writer.AddAttribute( "onmouseout", "javascript:window.status='';return true;" );
            }

            base.AddAttributesToRender( writer );
        }

        /// <summary>
        /// Runs during Load, before AddAttributesToRender reads OnClientClick. With OnClickGoTo
        /// Top, any OnClientClick is replaced by the scroll call.
        /// </summary>
        protected void Control_Load( Object sender, EventArgs e )
        {
            if ( OnClickGoTo == Position.Top )
            {
                OnClientClick = "gotoContentTop();";
            }
        }

        /// <summary>
        /// Escapes double quotes, Environment.NewLine sequences and single quotes so the text fits
        /// inside the single-quoted string in onmouseover. For example, It's becomes It\'s. The
        /// method is virtual, so a subclass can change the escaping.
        /// </summary>
        protected virtual string EscapeJavaScript( string message )
        {
            return message.Replace(@"""", @"\""").
                           Replace( Environment.NewLine, @"\n" ).
                           Replace( "'", @"\'" );
        }

        #endregion
    }

    /// <summary>
    /// None leaves OnClientClick untouched on Load, while Top replaces it with gotoContentTop();.
    /// </summary>
    public enum Position
    {
        None,
        Top
    }

}
