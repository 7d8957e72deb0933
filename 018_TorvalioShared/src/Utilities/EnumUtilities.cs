using System;

namespace Torvalio.Shared.Utilities
{
    public static class EnumUtilities<T>
    {
        /// <summary>
        /// The member of T with the given name, case ignored; an unknown name throws.
        /// </summary>
        public static T Parse( string value )
        {
            return ( T ) Enum.Parse( typeof( T ), value, true );
        }
    }
}
