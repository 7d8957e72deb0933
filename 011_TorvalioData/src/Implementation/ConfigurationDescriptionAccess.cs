/*
 * Supplies the create, update and delete hooks that BaseListedDataAccess calls for configuration
 * descriptions. Each row is identified by the pair ConfigID and CultureID: the parent configID
 * passed in by the base class gives the first half, and the item's CultureID gives the second.
 * Each hook runs one parameterized statement and discards the affected-row count.
 */
using System.Data.Common;
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain.Configurations;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class ConfigurationDescriptionAccess : BaseListedDataAccess<string, ConfigurationDescription>
    {
        /// <summary>
        /// Public constant naming the table. The SQL strings in this class spell the name out
        /// rather than reading it from here.
        /// </summary>
        public const string tableName = "ConfigurationDescription";

        #region Protected

        /// <summary>
        /// configID comes from the parent argument, not from the item, so the row is filed under
        /// the config being saved.
        /// </summary>
        protected override void Create( string configID, ConfigurationDescription configDescription )
        {
            string sql =
                "INSERT INTO ConfigurationDescription " +
                "    (ConfigID, CultureID, MainGroup, SubGroup, Description, Keyword, DisplayName) " +
                "VALUES (@ConfigID, @CultureID, @MainGroup, @SubGroup, @Description, @Keyword, @DisplayName); ";

            DbParameter[] parameters = new DbParameter[7];
            parameters[0] = DataAccess.CreateParameterString( configID );
            parameters[1] = DataAccess.CreateParameterString( configDescription.CultureID );
            parameters[2] = DataAccess.CreateParameterString( configDescription.MainGroup );
            parameters[3] = DataAccess.CreateParameterString( configDescription.SubGroup );
            parameters[4] = DataAccess.CreateParameterString( configDescription.Description );
            parameters[5] = DataAccess.CreateParameterString( configDescription.Keyword );
            parameters[6] = DataAccess.CreateParameterString( configDescription.DisplayName );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Updates the text fields of the row matching configID and CultureID. The key columns
        /// cannot change here, so moving a description to another culture takes a delete and a
        /// create. An update that matches no row changes nothing and raises no error.
        /// </summary>
        protected override void Update( string configID, ConfigurationDescription item )
        {
            string sql =
                "UPDATE ConfigurationDescription " +
                "SET MainGroup = @MainGroup, SubGroup = @SubGroup, Description = @Description, Keyword = @Keyword, " +
                " DisplayName = @DisplayName " +
                "WHERE ConfigID = @ConfigID AND CultureID = @CultureID; ";

            // Values follow the placeholder order of the UPDATE: the five SET values first, then
            // the two WHERE keys.
            DbParameter[] parameters = new DbParameter[7];
            parameters[0] = DataAccess.CreateParameterString( item.MainGroup );
            parameters[1] = DataAccess.CreateParameterString( item.SubGroup );
            parameters[2] = DataAccess.CreateParameterString( item.Description );
            parameters[3] = DataAccess.CreateParameterString( item.Keyword );
            parameters[4] = DataAccess.CreateParameterString( item.DisplayName );
            parameters[5] = DataAccess.CreateParameterString( configID );
            parameters[6] = DataAccess.CreateParameterString( item.CultureID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Only the two key fields are needed to find the row.
        /// </summary>
        protected override void Delete( string configID, ConfigurationDescription item )
        {
            string sql =
                "DELETE FROM ConfigurationDescription " +
                "WHERE ConfigID = @ConfigID AND CultureID = @CultureID; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( configID );
            parameters[1] = DataAccess.CreateParameterString( item.CultureID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        #endregion
    }
}
