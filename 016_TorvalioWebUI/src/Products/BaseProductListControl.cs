/*
 * Base class for product list controls. A caller supplies the retriever delegate that fetches the
 * products, optional parameters for it and a search-result flag.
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
using Torvalio.Domain.Users;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebUI.Products
{
    public class BaseProductListControl : Torvalio.WebUI.International.BaseLanguageUserControl
    {
        /// <summary>
        /// Held in a field rather than view state, so it must be assigned again on every request.
        /// </summary>
        DataAccessCallbacks.ProductListRetriever _retriever = null;

        public DataAccessCallbacks.ProductListRetriever DataRetriever
        {
            get { return _retriever; }
            set { _retriever = value; }
        }
        public object[] UserDefinedParameters
        {
            get { return (object[]) ViewState["UserDefinedParameters"]; }
            set { ViewState["UserDefinedParameters"] = value; }
        }

        public bool IsSearchResult
        {
            get
            {
                // A missing value is stored as false on the first read, so the cast below never
                // sees null.
                if( ViewState["IsSearchResult"] == null )
                {
                    ViewState["IsSearchResult"] = false;
                }
                return (bool) ViewState["IsSearchResult"];
            }
            set { ViewState["IsSearchResult"] = value; }
        }
    }
}
