/*
 * Gives department list controls a parent department ID kept in view state, which reads as "0"
 * until something has stored a value there.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.WebUI.International;

namespace Torvalio.WebUI.Products
{
    public class BaseDepartmentListControl : Torvalio.WebUI.International.BaseLanguageUserControl
    {
        public string ParentDepartmentID
        {
            get
            {
                // No setter exists, so the value has to be written to ViewState directly.
                if( this.ViewState["ParentDepartmentID"] == null )
                    return "0";

                else
                    return this.ViewState["ParentDepartmentID"].ToString();
            }
        }
    }
}
