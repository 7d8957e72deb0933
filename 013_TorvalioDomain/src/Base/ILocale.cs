/*
 * Per-culture data keyed by a culture identifier string, and copyable through Clone.
 */
using System;

namespace Torvalio.Domain.Base
{
    public interface ILocale : ICloneable
    {
        String CultureID { get; set; }
    }
}
