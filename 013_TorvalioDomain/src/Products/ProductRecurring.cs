/*
 * Holds a product's recurring-billing settings as plain mutable values: an interval count and
 * unit, a number of cycles, a number of trial cycles and a trial amount. It also derives a flag
 * telling whether any trial cycles are set.
 */
namespace Torvalio.Domain.Products
{
    public class ProductRecurring
    {
        public enum IntervalUnit
        {
            Day,
            Week,
            Month,
            Year
        }

        int _recurringInterval = 0;
        /// <summary>
        /// The unit is stored as a free string, not as the nested IntervalUnit enum, and it starts
        /// empty, so a new instance has no unit until one is assigned.
        /// </summary>
        string _recurringIntervalUnit = string.Empty;
        int _recurringNumberOfCycles = 0;
        int _recurringNumberOfTrialCycles = 0;
        decimal _recurringTrialAmount = 0;

        public int RecurringInterval
        {
            get { return _recurringInterval; }
            set { _recurringInterval = value; }
        }

        public string RecurringIntervalUnit
        {
            get { return _recurringIntervalUnit; }
            set { _recurringIntervalUnit = value; }
        }

        public int RecurringNumberOfCycles
        {
            get { return _recurringNumberOfCycles; }
            set { _recurringNumberOfCycles = value; }
        }

        public int RecurringNumberOfTrialCycles
        {
            get { return _recurringNumberOfTrialCycles; }
            set { _recurringNumberOfTrialCycles = value; }
        }
        
        public decimal RecurringTrialAmount
        {
            get { return _recurringTrialAmount; }
            set { _recurringTrialAmount = value; }
        }

        //Is the value from RecurringNumberOfTrialCycles > 0, return true otherwise false
        public bool HasTrialPeriod
        {
            // Zero or a negative count counts as no trial, so a count of -1 gives false.
            get { return RecurringNumberOfTrialCycles > 0; }
        }
    }
}
