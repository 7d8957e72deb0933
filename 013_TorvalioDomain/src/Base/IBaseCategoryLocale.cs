/*
 * Adds a category's per-culture name, description and meta text to the culture-keyed locale
 * contract.
 */
using System;

namespace Torvalio.Domain.Base
{
    public interface IBaseCategoryLocale : ILocale, ICloneable
    {
        string Name { get; set; }
        string Description { get; set; }
        string MetaKeyword { get; set; }
        string MetaDescription { get; set; }
    }
}
