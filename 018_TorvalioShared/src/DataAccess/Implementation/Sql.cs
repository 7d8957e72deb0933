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
    }
}
