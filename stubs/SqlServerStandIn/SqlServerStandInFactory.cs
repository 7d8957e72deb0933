// Stand-in for SQL Server, which does not run here: a DbProviderFactory over MariaDB (through
// MySqlConnector). It is registered under its own invariant name in <system.data>; its
// connections run in sql_mode 'MSSQL' and its commands rewrite the forms of SQL Server's SQL
// that MariaDB lacks (see SqlRewriter).
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand( new MySqlCommand() );
        }

        public override DbParameter CreateParameter()
        {
            return new MySqlParameter();
        }
    }
}
