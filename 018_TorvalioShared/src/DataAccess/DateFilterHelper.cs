using System;
using System.Collections;
using Torvalio.Shared.Utilities;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Date bounds on a column for the report queries: the text " [AND] column >= @name " or
    /// " [AND] column <= @name ", with its value appended to the parameters. The plain bounds take
    /// whole days (from the start of the first day to the end of the last); the 24-hour ones take
    /// the times as given. A null date adds no bound.
    /// </summary>
    public static class DateFilterHelper
    {
        private static string CreateBound( DateTime? date, ArrayList parameters, string name,
            string columnName, string comparison, string prefix )
        {
            if ( date == null )
                return "";

            parameters.Add( DataAccess.CreateParameterDateTime( date.Value ) );
            return " " + prefix + columnName + " " + comparison + " @" + name + " ";
        }

        private static DateTime? StartOfDay( DateTime? date )
        {
            return ( date == null ) ? date : DateTimeUtilities.StartTimeOfDay( date.Value );
        }

        private static DateTime? EndOfDay( DateTime? date )
        {
            return ( date == null ) ? date : DateTimeUtilities.EndTimeOfDay( date.Value );
        }

        public static string CreateFromDateWithAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( StartOfDay( date ), parameters, name, columnName, ">=", "AND " );
        }

        public static string CreateFromDateNoAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( StartOfDay( date ), parameters, name, columnName, ">=", "" );
        }

        public static string CreateToDateWithAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( EndOfDay( date ), parameters, name, columnName, "<=", "AND " );
        }

        public static string CreateFromDateFor24HoursWithAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( date, parameters, name, columnName, ">=", "AND " );
        }

        public static string CreateFromDateFor24HoursNoAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( date, parameters, name, columnName, ">=", "" );
        }

        public static string CreateToDateFor24HoursWithAnd( DateTime? date, ArrayList parameters, string name, string columnName )
        {
            return CreateBound( date, parameters, name, columnName, "<=", "AND " );
        }
    }
}
