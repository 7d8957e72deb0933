/*
 * Extends BaseCategoryLocale with a LongDescription string, which Manufacturer.LongDescription
 * reads and writes for its default culture. The value starts as an empty string, not null.
 */
using System.Data.SqlClient;
using System.Data.Common;

using Torvalio;
using Torvalio.Base;

using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ManufacturerLocale : BaseCategoryLocale
    {
        protected string _longDescription = string.Empty;

        public string LongDescription
        {
            get
            {
                return _longDescription;
            }
            set
            {
                _longDescription = value;
            }

        }

        // Constructors

        public ManufacturerLocale() : base() { }
    }
}
