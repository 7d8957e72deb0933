/*
 * Base for category menu user controls. It keeps a culture fixed at construction, either the store
 * context's culture or one passed in. It also stores MaxNode, DepartmentID and DepartmentName in
 * view state so they persist across postbacks, defaulting to 0, "0" and an empty string when
 * unset.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio.WebAppLib;
using Torvalio.Domain;

namespace Torvalio.WebUI.Products
{
    public class BaseCategoryMenuNavListUserControl : International.BaseLanguageUserControl
    {
        private Culture _culture;

        public BaseCategoryMenuNavListUserControl()
        {
            // The store culture is captured once when the control is created, not on each use.
            _culture = StoreContext.Culture;
        }

        public BaseCategoryMenuNavListUserControl( Culture culture )
        {
            _culture = culture;
        }

        public int MaxNode
        {
            get
            {
                if ( this.ViewState["MaxNode"] == null )
                    return 0;
                else
                    return Convert.ToInt32( this.ViewState["MaxNode"] );
            }
            set
            {
                this.ViewState["MaxNode"] = value;
            }
        }
        public string DepartmentID
        {
            get
            {
                if ( this.ViewState["DepartmentID"] == null )
                    return "0";
                else
                    return this.ViewState["DepartmentID"].ToString();
            }
            set
            {
                this.ViewState["DepartmentID"] = value;
            }
        }

        public string DepartmentName
        {
            get
            {
                if ( this.ViewState["DepartmentName"] == null )
                    return string.Empty;
                else
                    return this.ViewState["DepartmentName"].ToString();
            }
            set
            {
                this.ViewState["DepartmentName"] = value;
            }
        }
    }
}
