/*
 * Keeps per-request data in one static dictionary shared by every instance and thread, so values
 * persist across requests for the process lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Shared.SystemServices
{
    public class StaticContextPerRequestDataStorage : IPerRequestDataStorage
    {
        static Dictionary<string, object> _items = new Dictionary<string, object>();

        public IDictionary Items
        {
            get
            {
                return _items;
            }
        }
    }
}
