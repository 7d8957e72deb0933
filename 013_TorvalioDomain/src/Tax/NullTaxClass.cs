/*
 * Null-object subclass of TaxClass: one shared instance, reached through Instance, reports IsNull
 * as true.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Torvalio.Domain.Tax
{
    public class NullTaxClass : TaxClass
    {
        private static TaxClass _instance = new NullTaxClass();

        /// <summary>
        /// The private constructor means only this class can create instances.
        /// </summary>
        private NullTaxClass()
        {
        }

        public static TaxClass Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
