using System.Web;
using System.Web.UI;

namespace Torvalio.WebUI.Ajax
{
    /// <summary>
    /// Helpers for pages that use the ASP.NET AJAX script manager.
    /// </summary>
    public static class AjaxUtilities
    {
        public static void ScrollToTop( Control control )
        {
            // The scroll runs after every partial-page load, because the script hooks the page
            // request manager's pageLoaded event instead of running once.
            ScriptManager.RegisterStartupScript( control,
                    control.GetType(),
                    "GoToTop",
                    @"Sys.WebForms.PageRequestManager.getInstance().add_pageLoaded(pageLoadedHandler);function pageLoadedHandler(sender, args) { window.scrollTo(0,0); }"               , true );
        }

        /// <summary>
        /// Looks for a control with the ID "uxScriptManager" on the page, then on its master page,
        /// then on the master's master, and returns null if none of these has one. A control found
        /// under that ID that is not a ScriptManager throws on the cast.
        /// </summary>
        public static ScriptManager GetScriptManager( Control control )
        {
            if( control == null )
                return null;

            if( control.Page == null )
                return null;

            Control scriptManagerInPage = control.Page.FindControl( "uxScriptManager" );
            if( scriptManagerInPage != null )
                return (ScriptManager) scriptManagerInPage;

            if( control.Page.Master == null )
                return null;

            Control scriptManagerInMasterPage = control.Page.Master.FindControl( "uxScriptManager" );
            if( scriptManagerInMasterPage != null )
                return (ScriptManager) scriptManagerInMasterPage;

            if( control.Page.Master.Master == null )
                return null;

            Control scriptManagerInMasterPageInMasterPage =
                control.Page.Master.Master.FindControl( "uxScriptManager" );
            if( scriptManagerInMasterPageInMasterPage != null )
                return (ScriptManager) scriptManagerInMasterPageInMasterPage;

            return null;
        }
    }
}
