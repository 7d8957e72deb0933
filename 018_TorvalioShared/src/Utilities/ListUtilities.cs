using System.Collections.Generic;

namespace Torvalio.Shared.Utilities
{
    public static class ListUtilities<T>
    {
        /// <summary>
        /// True when both hold the same values, whatever their order.
        /// </summary>
        public static bool AreSameSet( IEnumerable<T> first, IEnumerable<T> second )
        {
            return new HashSet<T>( first ).SetEquals( second );
        }
    }
}
