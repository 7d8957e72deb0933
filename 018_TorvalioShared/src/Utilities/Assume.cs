using System;

namespace Torvalio.Shared.Utilities
{
    public static class Assume
    {
        /// <summary>
        /// Stops the caller when something it takes for granted does not hold.
        /// </summary>
        public static void IsTrue( bool condition )
        {
            if ( !condition )
                throw new InvalidOperationException( "Assumption failed." );
        }
    }
}
