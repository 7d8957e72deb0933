/*
 * Turns one report row's grouping value into display text, choosing the format from the period's
 * granularity. A Custom period is first classified by
 * ReportFilterUtilities.ResolveCustomPeriodType.
 */
using System;

namespace Torvalio.Reports
{
    public static class RepositoryDisplayFormatter
    {
        public static String GetDateTimeText( Object registerPeriod,
            PeriodType period, DateTime startDate, DateTime endDate )
        {
            if ( period == PeriodType.Custom )
            {
                period = ReportFilterUtilities.ResolveCustomPeriodType( startDate, endDate );
            }

            if ( period == PeriodType.Today
                || period == PeriodType.Yesterday
                || period == PeriodType.Last24Hours )
            {
                // Hour-level periods treat the value as an hour number: 14 becomes "14:00:00 -
                // 14:59:59".
                return String.Format( "{0}:00:00 - {0}:59:59", registerPeriod );
            }

            if ( period == PeriodType.ThisMonth
                || period == PeriodType.LastMonth
                || period == PeriodType.Last30Days
                || period == PeriodType.Last7Days )
            {
                // Day-level periods print the value as a short date in the current culture's
                // format.
                return Convert.ToDateTime( registerPeriod ).ToShortDateString();
            }
            // Other periods print the value as it is, as given by ToString.
            return registerPeriod.ToString();
        }
    }
}
