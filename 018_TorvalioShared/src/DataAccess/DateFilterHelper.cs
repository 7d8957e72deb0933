using System;
using System.Collections;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Builds date-range WHERE fragments and appends their parameter to the shared list.
    /// </summary>
    public static class DateFilterHelper
    {
        /// <summary>
        /// Creates part of an sql statement based on a DateTime from filter
        /// 
        /// WARNING: Assumes that it will have an 'AND' before the clause so please do not put an "and" keyword in
        /// if it is the first condition.
        /// </summary>
        public static string CreateFromDateNoAnd( DateTime? from, ArrayList parameters, string parameterName, string dataFieldName )
        {
            // A null date adds no clause and no parameter, so the list stays aligned with the SQL.
            if ( !from.HasValue )
                return string.Empty;

            // Truncates to midnight so the whole start day is included, e.g. 5 Mar 14:30 becomes 5
            // Mar 00:00:00.
            DateTime fromDate = new DateTime( from.Value.Year, from.Value.Month, from.Value.Day, 0, 0, 0 );

            // Parameters bind in list order, so fragments must be concatenated in the same order
            // they are called.
            parameters.Add( DataAccess.CreateParameterDateTime( fromDate ) );

            return string.Format( " {0} >= @{1} ", dataFieldName, parameterName );
        }
        
        /// <summary>
        /// Creates part of an sql statement based on a DateTime from filter for including upto 24 hours selected
        /// 
        /// WARNING: Assumes that it will have an 'AND' before the clause so please do not put an "and" keyword in
        /// if it is the first condition.
        /// </summary>
        public static string CreateFromDateFor24HoursNoAnd( DateTime? from, ArrayList parameters, string parameterName, string dataFieldName )
        {
            if ( !from.HasValue )
                return string.Empty;

            // Keeps hours, minutes and seconds but drops milliseconds.
            DateTime fromDate = new DateTime( from.Value.Year, from.Value.Month, from.Value.Day, from.Value.Hour, from.Value.Minute, from.Value.Second );

            parameters.Add( DataAccess.CreateParameterDateTime( fromDate ) );

            return string.Format( " {0} >= @{1} ", dataFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime from filter
        /// </summary>
        public static string CreateFromDateWithAnd( DateTime? from, ArrayList parameters, string parameterName, string dataFieldName )
        {
            if ( !from.HasValue )
                return string.Empty;

            DateTime fromDate = new DateTime( from.Value.Year, from.Value.Month, from.Value.Day, 0, 0, 0 );

            parameters.Add( DataAccess.CreateParameterDateTime( fromDate ) );

            return string.Format( " AND {0} >= @{1} ", dataFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime from filter for including upto 24 hours selected
        /// </summary>
        public static string CreateFromDateFor24HoursWithAnd( DateTime? from, ArrayList parameters, string parameterName, string dateFieldName )
        {
            if ( !from.HasValue )
                return string.Empty;

            DateTime fromDate = new DateTime( from.Value.Year, from.Value.Month, from.Value.Day, from.Value.Hour, from.Value.Minute, from.Value.Second );

            parameters.Add( DataAccess.CreateParameterDateTime( fromDate ) );

            return string.Format( " AND {0} >= @{1} ", dateFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime to filter
        /// </summary>
        public static string CreateToDateWithAnd( DateTime? to, ArrayList parameters, string parameterName, string dataFieldName )
        {
            if ( !to.HasValue )
                return string.Empty;

            // Extends to 23:59:59 of the end day, e.g. 5 Mar 09:00 becomes 5 Mar 23:59:59; times
            // later in that final second are missed.
            DateTime toDate = new DateTime( to.Value.Year, to.Value.Month, to.Value.Day, 23, 59, 59 );

            parameters.Add( DataAccess.CreateParameterDateTime( toDate ) );

            return string.Format( " AND {0} <= @{1} ", dataFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime to filter for including upto 24 hours selected
        /// </summary>
        public static string CreateToDateFor24HoursWithAnd( DateTime? to, ArrayList parameters, string parameterName, string dataFieldName )
        {
            if ( !to.HasValue )
                return string.Empty;

            DateTime toDate = new DateTime( to.Value.Year, to.Value.Month, to.Value.Day, to.Value.Hour, to.Value.Minute, to.Value.Second );

            parameters.Add( DataAccess.CreateParameterDateTime( toDate ) );

            return string.Format( " AND {0} <= @{1} ", dataFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime from filter
        /// </summary>
        public static string CreateFromDateWithAnd( string from, ArrayList parameters, string parameterName, string dataFieldName )
        {
            // Null or empty text adds nothing; other text is converted by
            // ConvertUtilities.ToDateTime.
            if ( String.IsNullOrEmpty( from ) )
                return string.Empty;

            DateTime d = ConvertUtilities.ToDateTime( from );
            DateTime fromDate = new DateTime( d.Year, d.Month, d.Day, 0, 0, 0 );

            parameters.Add( DataAccess.CreateParameterDateTime( fromDate ) );

            return string.Format( " AND {0} >= @{1} ", dataFieldName, parameterName );
        }

        /// <summary>
        /// Creates part of an sql statement based on a DateTime to filter
        /// </summary>
        public static string CreateToDateWithAnd( string to, ArrayList parameters, string parameterName, string dataFieldName )
        {
            if ( String.IsNullOrEmpty( to ) )
                return string.Empty;

            // Only the date part of the converted value is kept before setting the end-of-day
            // time.
            DateTime d = ConvertUtilities.ToDateTime( to );
            DateTime toDate = new DateTime( d.Year, d.Month, d.Day, 23, 59, 59 );

            parameters.Add( DataAccess.CreateParameterDateTime( toDate ) );

            return string.Format( " AND {0} <= @{1} ", dataFieldName, parameterName );
        }
    }
}
