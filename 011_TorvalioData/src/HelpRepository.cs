/*
 * Caches Help lookups in front of HelpRepositoryNoCache. GetOne checks a DataCache under its
 * signature, the culture's CultureID and the key name, and on a miss loads from the database and
 * stores the result. Lookups depend on the Help table unless the constructor is given another
 * dependency.
 */
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Configurations;
using Torvalio.Domain;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Base.Data.Caching;

namespace Torvalio.Data
{
    public class HelpRepository : IHelpRepository
    {
        private const string RepositoryName = "HelpRepository";
        private const string GetOneSignature = "GetOne";
        private const string TableName = "Help";
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private HelpRepositoryNoCache _repository = new HelpRepositoryNoCache();

        #region Constructors

        public HelpRepository(){ }

        public HelpRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion
        #region IHelpRepository Members

        public Help GetOne( Culture culture, string keyName )
        {
            // culture.CultureID is read directly, so a null culture throws before any cache or
            // database access.
            Help returnHelp = (Help)_dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, keyName );

            if ( returnHelp == null )
            {
                returnHelp = _repository.GetOne( culture, keyName );

                _dataCache.SetValue( GetOneSignature, returnHelp, culture.CultureID, keyName );
            }

            return returnHelp;
        }

        #endregion
    }
}
