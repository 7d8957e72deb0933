using System;
using System.Data.Common;
using Torvalio.Shared.Domain;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.SystemServices;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Runs the DataAccess commands made inside it in one database transaction. Scopes nest: an
    /// inner scope joins the outermost one, and the transaction commits when the outermost scope
    /// is disposed after every scope in it has called Complete; otherwise it rolls back.
    /// </summary>
    public class DataTransactionScope : IDataTransactionScope
    {
        private const string StateKey = "Torvalio.Shared.DataAccess.DataTransactionScope";

        /// <summary>
        /// SetUpPerRequestDataStorage must run before any scope opens. A scope opened before the
        /// swap is not found by its Dispose afterwards.
        /// </summary>
        private static IPerRequestDataStorage _storage = new StaticContextPerRequestDataStorage();

        private class ScopeState
        {
            public DbConnection Connection;
            public DbTransaction Transaction;
            public int Depth;
            public bool Failed;
        }

        private bool _completed;
        private bool _disposed;

        public static void SetUpPerRequestDataStorage( IPerRequestDataStorage storage )
        {
            _storage = storage;
        }

        public DataTransactionScope()
        {
            // Only the outermost scope opens the connection and transaction; inner scopes only
            // raise Depth. Putting both into DataAccess.Storage is how DataAccess commands join
            // the transaction.
            ScopeState state = ( ScopeState ) _storage.Items[ StateKey ];
            if ( state == null )
            {
                state = new ScopeState();
                state.Connection = DataAccessHelper.CreateConnection();
                state.Connection.Open();
                state.Transaction = state.Connection.BeginTransaction();
                _storage.Items[ StateKey ] = state;
                DataAccess.Storage.Items[ DataAccess.ConnectionKey ] = state.Connection;
                DataAccess.Storage.Items[ DataAccess.TransactionKey ] = state.Transaction;
            }
            state.Depth++;
        }

        public void Complete()
        {
            _completed = true;
        }

        public void Dispose()
        {
            // A second Dispose returns here, so Depth drops only once per scope.
            if ( _disposed )
                return;
            _disposed = true;

            ScopeState state = ( ScopeState ) _storage.Items[ StateKey ];
            if ( state == null )
                return;
            // One inner scope left without Complete makes the whole transaction roll back, even
            // when the outer scope completes.
            if ( !_completed )
                state.Failed = true;
            state.Depth--;
            if ( state.Depth > 0 )
                return;

            try
            {
                if ( state.Failed )
                    state.Transaction.Rollback();
                else
                    state.Transaction.Commit();
            }
            finally
            {
                // Release runs even when Commit or Rollback throws, so the next scope in the
                // request starts a fresh transaction.
                Release( state );
            }
        }

        /// <summary>
        /// Drops whatever scope is left open, rolling its work back.
        /// </summary>
        public static void ClearAll()
        {
            ScopeState state = ( ScopeState ) _storage.Items[ StateKey ];
            if ( state != null )
                Release( state );
        }

        private static void Release( ScopeState state )
        {
            _storage.Items.Remove( StateKey );
            DataAccess.Storage.Items.Remove( DataAccess.ConnectionKey );
            DataAccess.Storage.Items.Remove( DataAccess.TransactionKey );
            state.Transaction.Dispose();
            state.Connection.Dispose();
        }
    }
}
