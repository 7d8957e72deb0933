/*
 * Base user control that reads the parent category ID from view state and returns "0" when none is
 * stored. Nothing here sets the value.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.WebAppLib;
using Torvalio.Domain;

namespace Torvalio.WebUI.Products
{
    public class BaseCategoryListControl : International.BaseLanguageUserControl
    {
        public string ParentCategoryID
        {
            get
            {
                if ( ViewState["ParentCategoryID"] == null )
                    return "0";
                else
                    return ViewState["ParentCategoryID"].ToString();
            }
        }
    }
}
