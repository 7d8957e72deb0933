/*
 * Keeps process-wide static registries: repository objects keyed by a type plus a caching flag,
 * and a cache-enabled flag for each type that defaults to true.
 */
using System;
using System.Collections.Generic;

namespace Torvalio.Base.Domain
{
    public static class DataAccessContextUtility
    {
        /// <summary>
        /// For example, a type whose full name is A.B with caching true gives "A.B_True", since
        /// bool.ToString yields True or False.
        /// </summary>
        public static string CreateKey( Type type, bool caching )
        {
            return type.ToString() + "_" + caching.ToString();
        }

        public static void SetValue( Type type, bool caching, object repository )
        {
            _repositories[CreateKey( type, caching )] = repository;
        }

        /// <summary>
        /// Throws KeyNotFoundException if SetValue was never called for that type and flag.
        /// </summary>
        public static object GetValue( Type type, bool caching )
        {
            return _repositories[CreateKey( type, caching )];
        }

        /// <summary>
        /// The first lookup for a type stores true and returns it, so types never set count as
        /// cache-enabled.
        /// </summary>
        public static bool GetCacheEnabled( Type type )
        {
            if (!_cacheEnabledStates.ContainsKey( type ))
                _cacheEnabledStates[type] = true;

            return _cacheEnabledStates[type];
        }

        public static void SetCacheEnabled( Type type, bool cacheEnabled )
        {
            _cacheEnabledStates[type] = cacheEnabled;
        }

        static DataAccessContextUtility()
        {
            string[] configTable = new string[] { "Configuration", "ConfigurationValue" };
            _cacheDependency = new CacheDependencyUtility( configTable );
            _repositories = new Dictionary<string, object>();
            _cacheEnabledStates = new Dictionary<Type, bool>();
        }

        #region Private Variables

        private static ICacheDependencyUtility _cacheDependency;
        private static Dictionary<string, object> _repositories;
        private static Dictionary<Type, bool> _cacheEnabledStates;
        #endregion
    }
}
