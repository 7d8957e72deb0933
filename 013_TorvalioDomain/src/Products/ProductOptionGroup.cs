/*
 * Links a product to an option group by ID and records whether stock is tracked for that group.
 * The OptionGroup property looks the group up from DefaultCulture and OptionGroupID.
 */
namespace Torvalio.Domain.Products
{
    public class ProductOptionGroup
    {
        #region Public

        public ProductOptionGroup( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public string OptionGroupID
        {
            get { return _optionGroupID; }
            set { _optionGroupID = value; }
        }

        public bool UseStock
        {
            get { return _useStock; }
            set { _useStock = value; }
        }

        public OptionGroup OptionGroup
        {
            // Queries the repository on every read with no caching. Each access repeats the lookup
            // and uses the current ID and culture.
            get { return DataAccessContext.OptionGroupRepository.GetOne( DefaultCulture, OptionGroupID ); }
        }

        #endregion

        #region Private

        private Culture _defaultCulture;
        private bool _useStock;
        /// <summary>
        /// Starts empty, unlike the "0" default on the other ID fields, so the lookup runs with an
        /// empty ID until one is set.
        /// </summary>
        private string _optionGroupID = string.Empty;
        #endregion
    }
}
