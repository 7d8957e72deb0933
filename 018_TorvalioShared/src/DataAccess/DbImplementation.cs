namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Lets DbImplementation.Sql be named from Torvalio.Shared.DataAccess as well as from the
    /// Implementation.DbImplementation namespace.
    /// </summary>
    public static class DbImplementation
    {
        public class Sql : Implementation.DbImplementation.Sql
        {
        }
    }
}
