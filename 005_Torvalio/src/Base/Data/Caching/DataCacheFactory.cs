/*
 * Returns a DataCache for the named repository when caching is enabled, otherwise a NullDataCache
 * that stores nothing.
 */
namespace Torvalio.Base.Data.Caching
{
    public class DataCacheFactory
    {
        public IDataCache CreateDataCache( string repositoryName, bool cacheEnabled )
        {
            if( cacheEnabled )
            {
                return new DataCache( repositoryName );
            }
            else
            {
                return new NullDataCache();
            }
        }
    }
}
