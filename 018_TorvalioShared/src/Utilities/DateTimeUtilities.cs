using System;

namespace Torvalio.Shared.Utilities
{
    public static class DateTimeUtilities
    {
        public static DateTime StartTimeOfDay( DateTime value )
        {
            return value.Date;
        }

        /// <summary>
        /// The last second of the day, so that a range up to it takes in the whole day.
        /// </summary>
        public static DateTime EndTimeOfDay( DateTime value )
        {
            return value.Date.AddDays( 1 ).AddSeconds( -1 );
        }
    }
}
