/*
 * Base user control for payment-method buttons; its virtual AddConfrimBox does nothing unless a
 * derived control overrides it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Torvalio.WebUI.Payments
{
    public class BaseButtonPaymentMethod : System.Web.UI.UserControl
    {
        public virtual void AddConfrimBox()
        { }
    }
}
