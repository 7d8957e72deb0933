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
    /// <summary>
    /// Adds nothing to BaseLanguageUserControl; it gives manufacturer list controls a common base
    /// type.
    /// </summary>
    public class BaseManufacturerListControl : International.BaseLanguageUserControl
    {
    }
}
