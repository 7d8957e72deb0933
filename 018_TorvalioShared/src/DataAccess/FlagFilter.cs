namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Condition on a yes/no column. Its names match BoolFilter's, which is parsed into it by
    /// name; ShowAll and Ignore add no condition.
    /// </summary>
    public enum FlagFilter
    {
        ShowAll = 0,
        ShowTrue = 1,
        ShowFalse = 2,
        Ignore = 3
    }

    public static class FlagFilterHelper
    {
        private static string CreateCondition( string columnName, FlagFilter filter )
        {
            switch ( filter )
            {
                case FlagFilter.ShowTrue:
                    return columnName + " = " + DataAccess.CreateLiteralBool( true );
                case FlagFilter.ShowFalse:
                    return columnName + " = " + DataAccess.CreateLiteralBool( false );
                default:
                    return "";
            }
        }

        /// <summary>
        /// " AND column = value ", or "" when the filter adds no condition.
        /// </summary>
        public static string CreateFlagFilterWithAnd( string columnName, FlagFilter filter )
        {
            string condition = CreateCondition( columnName, filter );
            return ( condition == "" ) ? "" : " AND " + condition + " ";
        }

        /// <summary>
        /// " WHERE column = value ", or "" when the filter adds no condition.
        /// </summary>
        public static string CreateFlagFilterWithWhere( string columnName, FlagFilter filter )
        {
            string condition = CreateCondition( columnName, filter );
            return ( condition == "" ) ? "" : " WHERE " + condition + " ";
        }
    }
}
