using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.SystemServices;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Runs SQL text against the database set up by DataAccessHelper.SetUp. Parameters carry no
    /// names: the n-th value binds to the n-th placeholder (@Name) as it stands in the SQL text, so
    /// a placeholder used twice takes two values, and values past the last placeholder are unused.
    /// Inside a DataTransactionScope every command runs on the scope's connection and transaction.
    /// </summary>
    public static class DataAccess
    {
        public delegate void LogErrorCallback( Exception ex );

        internal const string ConnectionKey = "Torvalio.Shared.DataAccess.Connection";
        internal const string TransactionKey = "Torvalio.Shared.DataAccess.Transaction";

        private static IPerRequestDataStorage _storage = new StaticContextPerRequestDataStorage();

        public static void SetUpPerRequestDataStorage( IPerRequestDataStorage storage )
        {
            _storage = storage;
        }

        internal static IPerRequestDataStorage Storage
        {
            get { return _storage; }
        }

        #region Parameters

        private static DbParameter CreateParameter( DbType dbType, object value )
        {
            DbParameter parameter = DataAccessHelper.Factory.CreateParameter();
            parameter.DbType = dbType;
            parameter.Value = ( value == null ) ? DBNull.Value : value;
            return parameter;
        }

        public static DbParameter CreateParameterString( string value )
        {
            return CreateParameter( DbType.String, value );
        }

        public static DbParameter CreateParameterBool( bool value )
        {
            return CreateParameter( DbType.Boolean, value );
        }

        /// <summary>
        /// The name only tells the reader which placeholder the value is for; it binds by position.
        /// </summary>
        public static DbParameter CreateParameterString( string name, string value )
        {
            return CreateParameterString( value );
        }

        public static DbParameter CreateParameterBool( string name, bool value )
        {
            return CreateParameterBool( value );
        }

        public static DbParameter CreateParameterInt32( int value )
        {
            return CreateParameter( DbType.Int32, value );
        }

        public static DbParameter CreateParameterDecimal( decimal value )
        {
            return CreateParameter( DbType.Decimal, value );
        }

        public static DbParameter CreateParameterDecimalMoney( decimal value )
        {
            return CreateParameter( DbType.Currency, value );
        }

        public static DbParameter CreateParameterDouble( double value )
        {
            return CreateParameter( DbType.Double, value );
        }

        public static DbParameter CreateParameterDateTime( DateTime value )
        {
            return CreateParameter( DbType.DateTime, value );
        }

        public static DbParameter[] ConvertArrayListToDbParameters( ArrayList list )
        {
            return ( DbParameter[] ) list.ToArray( typeof( DbParameter ) );
        }

        public static string CreateLiteralBool( bool value )
        {
            return DbImplementation.Sql.CreateBoolText( value );
        }

        #endregion

        #region Execute

        public static DataTable ExecuteSelect( string sql, params DbParameter[] parameters )
        {
            return Execute( sql, parameters, delegate( DbCommand command )
            {
                using ( DbDataReader reader = command.ExecuteReader() )
                {
                    return ReadTable( reader );
                }
            } );
        }

        /// <summary>
        /// Every row of the first result, with no key taken from the database, so rows that share
        /// a source table's key are all kept. A repeated column name gets a number, as "ProductID1".
        /// </summary>
        private static DataTable ReadTable( DbDataReader reader )
        {
            DataTable table = new DataTable();
            for ( int i = 0; i < reader.FieldCount; i++ )
            {
                string name = reader.GetName( i );
                string unique = name;
                for ( int n = 1; table.Columns.Contains( unique ); n++ )
                    unique = name + n;
                table.Columns.Add( unique, reader.GetFieldType( i ) );
            }

            object[] values = new object[ reader.FieldCount ];
            table.BeginLoadData();
            while ( reader.Read() )
            {
                reader.GetValues( values );
                table.LoadDataRow( values, true );
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// The first column of the first row as a string; null when the query gives no row.
        /// </summary>
        public static string ExecuteScalar( string sql, params DbParameter[] parameters )
        {
            return Execute( sql, parameters, delegate( DbCommand command )
            {
                object result = command.ExecuteScalar();
                return ( result == null ) ? null : Convert.ToString( result );
            } );
        }

        public static int ExecuteNonQuery( string sql, params DbParameter[] parameters )
        {
            return Execute( sql, parameters, delegate( DbCommand command )
            {
                return command.ExecuteNonQuery();
            } );
        }

        private static T Execute<T>( string sql, DbParameter[] parameters, Func<DbCommand, T> run )
        {
            DbConnection scopeConnection = ( DbConnection ) _storage.Items[ ConnectionKey ];
            DbConnection connection = scopeConnection ?? DataAccessHelper.CreateConnection();
            try
            {
                if ( scopeConnection == null )
                    connection.Open();
                using ( DbCommand command = connection.CreateCommand() )
                {
                    if ( scopeConnection != null )
                        command.Transaction = ( DbTransaction ) _storage.Items[ TransactionKey ];
                    command.CommandText = BindParameters( sql, parameters, command );
                    return run( command );
                }
            }
            catch ( Exception ex )
            {
                DataAccessHelper.ReportError( ex );
                throw;
            }
            finally
            {
                if ( scopeConnection == null )
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Gives each placeholder of the text, in text order, a name of its own and the value at
        /// its position. Quoted strings, bracketed names, comments and @@ variables are skipped.
        /// </summary>
        private static string BindParameters( string sql, DbParameter[] parameters, DbCommand command )
        {
            if ( parameters == null || parameters.Length == 0 )
                return sql;

            StringBuilder builder = new StringBuilder( sql.Length + 16 );
            int index = 0;
            int i = 0;
            while ( i < sql.Length )
            {
                char c = sql[ i ];
                int end = i + 1;
                if ( c == '\'' || c == '[' || c == '"' )
                {
                    char close = ( c == '[' ) ? ']' : c;
                    end = sql.IndexOf( close, i + 1 );
                    end = ( end < 0 ) ? sql.Length : end + 1;
                }
                else if ( c == '-' && i + 1 < sql.Length && sql[ i + 1 ] == '-' )
                {
                    end = sql.IndexOf( '\n', i );
                    end = ( end < 0 ) ? sql.Length : end;
                }
                else if ( c == '@' && i + 1 < sql.Length && sql[ i + 1 ] == '@' )
                {
                    end = i + 2;
                    while ( end < sql.Length && IsNameChar( sql[ end ] ) )
                        end++;
                }
                else if ( c == '@' && i + 1 < sql.Length && IsNameChar( sql[ i + 1 ] )
                    && ( i == 0 || !IsNameChar( sql[ i - 1 ] ) ) )
                {
                    end = i + 1;
                    while ( end < sql.Length && IsNameChar( sql[ end ] ) )
                        end++;
                    if ( index < parameters.Length )
                    {
                        string name = "@p" + index;
                        // A copy, so that one value can serve several placeholders and commands.
                        DbParameter parameter = CreateParameter( parameters[ index ].DbType, parameters[ index ].Value );
                        parameter.ParameterName = name;
                        command.Parameters.Add( parameter );
                        builder.Append( name );
                        index++;
                        i = end;
                        continue;
                    }
                }
                builder.Append( sql, i, end - i );
                i = end;
            }
            return builder.ToString();
        }

        private static bool IsNameChar( char c )
        {
            return Char.IsLetterOrDigit( c ) || c == '_';
        }

        #endregion

        /// <summary>
        /// Copies the rows from startIndex to endIndex, both included and clamped to the table,
        /// into a new table of the same schema and primary key.
        /// </summary>
        public static DataTable CopyTableRows( DataTable table, int startIndex, int endIndex )
        {
            DataTable result = table.Clone();
            for ( int i = Math.Max( startIndex, 0 ); i <= endIndex && i < table.Rows.Count; i++ )
            {
                result.ImportRow( table.Rows[ i ] );
            }
            return result;
        }
    }
}
