namespace Torvalio.Shared.DataAccess.Implementation.DbImplementation
{
    /// <summary>
    /// SQL Server's forms of the expressions that differ between databases.
    /// </summary>
    public class Sql
    {
        protected Sql()
        {
        }

        public static string CreateBoolText( bool value )
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// The sort direction that puts false before true.
        /// </summary>
        public static string CreateFalseToTrueBoolSortText()
        {
            return "ASC";
        }

        /// <summary>
        /// Whole days from the column's date to today.
        /// </summary>
        public static string DateDiffWithToday( string columnName )
        {
            return "DATEDIFF(day, " + columnName + ", GETDATE())";
        }

        /// <summary>
        /// The calendar day of the date column, without its time.
        /// </summary>
        public static string CreateDateFormat( string columnName )
        {
            return "CAST(" + columnName + " AS DATE)";
        }

        /// <summary>
        /// The hour of the day (0-23) of the date column.
        /// </summary>
        public static string CreateHourFormat( string columnName )
        {
            return "DATEPART(hour, " + columnName + ")";
        }

        public static string CreateMonthNumberFormat( string columnName )
        {
            return "MONTH(" + columnName + ")";
        }

        public static string CreateMonthNameFormat( string columnName )
        {
            return "DATENAME(month, " + columnName + ")";
        }

        public static string CreateYearFormat( string columnName )
        {
            return "YEAR(" + columnName + ")";
        }

        /// <summary>
        /// The month and year as text to show, such as "March 2024".
        /// </summary>
        public static string CreateMonthYearFormat( string columnName )
        {
            return "CONCAT(DATENAME(month, " + columnName + "), ' ', YEAR(" + columnName + "))";
        }

        /// <summary>
        /// The year and month as one number that sorts in time order, such as 202403.
        /// </summary>
        public static string CreateYearMonthFormat( string columnName )
        {
            return "(YEAR(" + columnName + ") * 100 + MONTH(" + columnName + "))";
        }

        /// <summary>
        /// The quotient with its fraction, also where both sides are whole numbers.
        /// </summary>
        public static string CreateDivideFucntion( string dividend, string divisor )
        {
            return "(" + dividend + " * 1.0 / " + divisor + ")";
        }

        /// <summary>
        /// The number of true values of a yes/no column in the group.
        /// </summary>
        public static string CreateConvertBoolToSumInt( string columnName )
        {
            return "SUM(CASE WHEN " + columnName + " = 1 THEN 1 ELSE 0 END)";
        }

        /// <summary>
        /// "Total DESC" with prefix "O" gives "O.Total DESC"; a name that has a table already stays
        /// as it is.
        /// </summary>
        public static string AddTablePrefixIfNecessary( string columnName, string tablePrefix )
        {
            if ( columnName.Contains( "." ) )
                return columnName;
            return tablePrefix + "." + columnName;
        }
    }
}
