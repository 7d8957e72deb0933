/*
 * Writes configuration values per culture and per store, with each row identified by ConfigID,
 * CultureID and StoreID. The protected hooks serve BaseListedDataAccess with plain insert, update
 * and delete statements whose results are not checked. The public Save overloads form an upsert:
 * they try an UPDATE first and fall back to an INSERT only when no row matched. The shorter
 * overloads fill in "0" for culture and, in the shortest, for store too.
 */
using System;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain.Configurations;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class ConfigurationValueAccess : BaseListedDataAccess<string, ConfigurationValue>
    {
        public const string tableName = "ConfigurationValue";

        #region Protected

        protected override void Create( string configID, ConfigurationValue item )
        {
            string sql =
                "INSERT INTO ConfigurationValue " +
                "(ConfigID, CultureID, ItemValue, StoreID) VALUES (@ConfigID, @CultureID, @ItemValue, @StoreID); ";

            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( configID );
            parameters[1] = DataAccess.CreateParameterString( item.CultureID );
            parameters[2] = DataAccess.CreateParameterString( item.ItemValue );
            parameters[3] = DataAccess.CreateParameterString( item.StoreID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Changes only ItemValue. The three key columns select the row and stay as they are.
        /// </summary>
        protected override void Update( string configID, ConfigurationValue item )
        {
            string sql =
                "UPDATE ConfigurationValue " +
                "SET ItemValue = @ItemValue " +
                "WHERE ConfigID = @ConfigID AND CultureID = @CultureID AND StoreID = @StoreID; ";

            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( item.ItemValue );
            parameters[1] = DataAccess.CreateParameterString( configID );
            parameters[2] = DataAccess.CreateParameterString( item.CultureID );
            parameters[3] = DataAccess.CreateParameterString( item.StoreID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        protected override void Delete( string configID, ConfigurationValue item )
        {
            string sql =
                "DELETE FROM ConfigurationValue " +
                "WHERE ConfigID = @ConfigID AND CultureID = @CultureID AND StoreID = @StoreID; ";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterString( configID );
            parameters[1] = DataAccess.CreateParameterString( item.CultureID );
            parameters[2] = DataAccess.CreateParameterString( item.StoreID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Saves under culture "0" and store "0". Example: Save("X", "10") runs Save("0", "X",
        /// "10", "0").
        /// </summary>
        public void Save( string configID, string newValue )
        {
            Save( "0", configID, newValue, "0" );
        }

        /// <summary>
        /// Saves under culture "0" for the given store.
        /// </summary>
        public void Save( string configID, string newValue, string storeID )
        {
            Save( "0", configID, newValue, storeID );
        }

        /// <summary>
        /// Upsert for one value. Example: the first call for a key finds no row, so the UPDATE
        /// returns 0 and the INSERT adds the row. A later call with the same key updates that row
        /// and returns without inserting.
        /// </summary>
        public void Save( string cultureID, string configID, string newValue, string storeID )
        {
            string sql_UpdateValue =
                "UPDATE ConfigurationValue " +
                "SET ItemValue = @ItemValue " +
                "WHERE ConfigID = @ConfigID AND CultureID = @CultureID AND StoreID = @StoreID ";
            int result;

            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( newValue );
            parameters[1] = DataAccess.CreateParameterString( configID );
            parameters[2] = DataAccess.CreateParameterString( cultureID );
            parameters[3] = DataAccess.CreateParameterString( storeID );

            result = DataAccess.ExecuteNonQuery( sql_UpdateValue, parameters );

            // Zero affected rows means no row has this ConfigID, CultureID and StoreID yet, so the
            // value is inserted instead.
            if( result == 0 )
            {
                string sql_InsertValue =
                    "INSERT INTO ConfigurationValue " +
                    "(ConfigID, CultureID, ItemValue, StoreID) VALUES (@ConfigID, @CultureID, @ItemValue, @StoreID); ";

                // A new array is built because the INSERT lists its placeholders in a different
                // order from the UPDATE.
                parameters = new DbParameter[4];
                parameters[0] = DataAccess.CreateParameterString( configID );
                parameters[1] = DataAccess.CreateParameterString( cultureID );
                parameters[2] = DataAccess.CreateParameterString( newValue );
                parameters[3] = DataAccess.CreateParameterString( storeID );

                result = DataAccess.ExecuteNonQuery( sql_InsertValue, parameters );

                // An insert that affects no row is logged through DataAccessHelper.LogError and
                // thrown as a DataException naming the config ID.
                if( result == 0 )
                {
                    Exception ex =
                    new DataException( "Failed creating configuration item '" + configID + "'. Inserting ConfigurationValue returns " +
                        result.ToString() );

                    DataAccessHelper.LogError.Invoke( ex );

                    throw ex;
                }
            }
        }
        #endregion
    }
}
