/*
 * Contract shared by DataCache and NullDataCache for looking up, storing and clearing cached
 * results keyed by a signature and parameters.
 */
using Torvalio.Base.Domain;

namespace Torvalio.Base.Data.Caching
{
    public interface IDataCache
    {
        bool CacheEnabled
        {
            get;
        }
        
        void ClearRepositoryCache();
        object GetValue( string signature, ICacheDependencyUtility cacheDependecy, params object[] parameters );
        void SetValue( string signature, object value, params object[] parameters );
    }
}
