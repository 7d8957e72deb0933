/*
 * Fetches one Help row by key name and culture and builds a Help object from it, returning
 * Help.Null when no row matches.
 */
using System.Data.Common;
using System.Data.SqlClient;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Configurations;
using Torvalio.Domain;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;

namespace Torvalio.Data
{
    public class HelpRepositoryNoCache : IHelpRepository
    {
        /// <summary>
        /// The trailing space keeps the field list apart from the "FROM" that follows it.
        /// </summary>
        private const string AllFields = "KeyName, HelpText ";

        /// <summary>
        /// The object is built with the requested culture, so the result carries it even though the
        /// row holds only the key and the text.
        /// </summary>
        private Help CreateOneFromRow( Culture culture, System.Data.DataRow row )
        {
            Help help = new Help( culture );

            help.KeyName = row["KeyName"].ToString();
            help.HelpText = row["HelpText"].ToString();

            return help;
        }

        #region Public Methods

        public Help GetOne( Culture culture, string keyName )
        {
            string sql = "SELECT " + AllFields +
                         "FROM " + "Help " +
                         "WHERE " + "KeyName = @KeyName " +
                         "AND " + "CultureID = @CultureID; ";

            // The culture ID comes from RepositoryUtilities.GetCultureID. Arguments follow
            // placeholder order, and only the first returned row is used.
            System.Data.DataTable table = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterString( keyName ),
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( culture, table.Rows[0] );
            else
                return Help.Null;
        }
        #endregion
    }
}
