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
    }
}
