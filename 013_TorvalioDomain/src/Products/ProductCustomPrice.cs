/*
 * Holds a product's default and minimum custom prices, both starting at zero. The static check
 * leaves the decision to the product repository.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductCustomPrice
    {
        private decimal _defaultPrice;
        private decimal _minimumPrice;

        public decimal DefaultPrice
        {
            get { return _defaultPrice; }
            set { _defaultPrice = value; }
        }

        public decimal MinimumPrice
        {
            get { return _minimumPrice; }
            set { _minimumPrice = value; }
        }

        /// <summary>
        /// Asks the repository by product ID and does not consult any ProductCustomPrice instance.
        /// </summary>
        public static bool VerifyIsUseCustomPrice( string productID )
        {
            return DataAccessContext.ProductRepository.IsUseCustomPrice( productID );
        }
    }
}
