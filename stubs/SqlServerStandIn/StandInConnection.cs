// Part of the SQL Server stand-in (see SqlServerStandInFactory): a MariaDB connection whose
// session speaks in sql_mode 'MSSQL'.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class StandInConnection : DbConnection
    {
        private readonly MySqlConnection _inner = new MySqlConnection();

        public override string ConnectionString
        {
            get { return _inner.ConnectionString; }
            set { _inner.ConnectionString = value; }
        }

        public override string Database { get { return _inner.Database; } }

        public override string DataSource { get { return _inner.DataSource; } }

        public override string ServerVersion { get { return _inner.ServerVersion; } }

        public override ConnectionState State { get { return _inner.State; } }

        public override void ChangeDatabase( string databaseName )
        {
            _inner.ChangeDatabase( databaseName );
        }

        public override void Open()
        {
            _inner.Open();
            using ( MySqlCommand command = new MySqlCommand( "SET SESSION sql_mode = 'MSSQL'", _inner ) )
            {
                command.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            _inner.Close();
        }

        protected override DbTransaction BeginDbTransaction( IsolationLevel isolationLevel )
        {
            return _inner.BeginTransaction( isolationLevel );
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand( _inner.CreateCommand() ) { Owner = this };
        }

        internal MySqlConnection Inner { get { return _inner; } }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
                _inner.Dispose();
            base.Dispose( disposing );
        }
    }
}
