/*
 * Declares storage for Configuration entries: save, four value-update overloads, full listing,
 * search by term over named fields, lookups by parent or enabler config name, and deletion of all
 * entries or of one store's values.
 */
using System.Collections.Generic;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IConfigurationRepository
    {
        Configuration Save( Configuration configuration );
        /// <summary>
        /// The four UpdateValue overloads differ only in whether they also take a Culture, a Store,
        /// or both; each returns a Configuration.
        /// </summary>
        Configuration UpdateValue( Configuration configuration, string newValue );
        Configuration UpdateValue( Configuration configuration, string newValue, Store store );
        Configuration UpdateValue( Culture culture, Configuration configuration, string newValue );
        Configuration UpdateValue( Culture culture, Configuration configuration, string newValue, Store store );
        IList<Configuration> GetAll();
        IList<Configuration> SearchConfiguration( Culture culture, string sortBy, string searchTerm, string[] searchFieldList );
        IList<Configuration> GetByParentConfigName( string configName );
        IList<Configuration> GetByEnablerConfigName( string configName );
        void DeleteAll();
        void DeleteConfigValueByStoreID( string storeID );
    }
}
