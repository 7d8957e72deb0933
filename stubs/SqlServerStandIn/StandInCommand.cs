// Part of the SQL Server stand-in (see SqlServerStandInFactory): a MariaDB command that runs its
// text through SqlRewriter first.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class StandInCommand : DbCommand
    {
        private readonly MySqlCommand _inner;

        internal StandInCommand( MySqlCommand inner )
        {
            _inner = inner;
        }

        internal StandInConnection Owner { get; set; }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return _inner.CommandTimeout; }
            set { _inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _inner.CommandType; }
            set { _inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _inner.UpdatedRowSource; }
            set { _inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return Owner; }
            set
            {
                Owner = ( StandInConnection ) value;
                _inner.Connection = ( Owner == null ) ? null : Owner.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _inner.Transaction; }
            set { _inner.Transaction = ( MySqlTransaction ) value; }
        }

        private MySqlCommand Prepared()
        {
            _inner.CommandText = SqlRewriter.Rewrite( CommandText );
            return _inner;
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        protected override DbParameter CreateDbParameter()
        {
            return _inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader( CommandBehavior behavior )
        {
            return Prepared().ExecuteReader( behavior );
        }

        public override int ExecuteNonQuery()
        {
            return Prepared().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return Prepared().ExecuteScalar();
        }

        /// <summary>
        /// Does nothing here; SqlCommand.Prepare creates a prepared statement on the server for a
        /// text command.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
                _inner.Dispose();
            base.Dispose( disposing );
        }
    }
}
