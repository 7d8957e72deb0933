/*
 * Implements IDataCache with no storage: CacheEnabled is false, GetValue always returns null and
 * the other two methods do nothing, so every lookup behaves like a miss.
 */
using Torvalio.Base.Domain;

namespace Torvalio.Base.Data.Caching
{
    public class NullDataCache : IDataCache
    {

        #region IDataCache Members

        public bool CacheEnabled
        {
            get
            {
                return false;
            }
        }

        public void ClearRepositoryCache()
        {
            // Do Nothing
        }

        public object GetValue( string signature, ICacheDependencyUtility cacheDependecy, params object[] parameters )
        {
            return null;
        }

        public void SetValue( string signature, object value, params object[] parameters )
        {
            // Do Nothing
        }

        #endregion
    }
}
