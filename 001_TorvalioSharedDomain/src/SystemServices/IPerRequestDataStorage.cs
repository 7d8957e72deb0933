/*
 * Exposes a non-generic IDictionary of items to store and read.
 */
using System.Collections.Generic;
using System.Collections;

namespace Torvalio.Shared.Domain.SystemServices
{
    public interface IPerRequestDataStorage
    {
        IDictionary Items { get; }
    }
}
