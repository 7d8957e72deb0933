namespace Torvalio.Shared.Utilities
{
    /// <summary>
    /// Weight unit conversion, by the international pound (0.45359237 kg).
    /// </summary>
    public static class WeightUtilities
    {
        private const double KilogramsPerPound = 0.45359237;

        /// <summary>
        /// For example, 1 kg gives about 2.2046 lb.
        /// </summary>
        public static double ConvertKgToPounds( double kilograms )
        {
            return kilograms / KilogramsPerPound;
        }
    }
}
