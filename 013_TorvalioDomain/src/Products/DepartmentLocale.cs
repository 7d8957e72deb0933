/*
 * Department locale type that adds no members to BaseCategoryLocale.
 */
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class DepartmentLocale : BaseCategoryLocale
    {
        // Constructors

        public DepartmentLocale() : base() { }
    }
}
