/*
 * Caches repository results in the process-wide ASP.NET cache under keys built from a prefix, the
 * repository name, a method signature and the URL-encoded parameters. SetValue and GetValue build
 * keys the same way, so an equal signature and equal parameters reach the same entry. Before it
 * looks up, GetValue clears the whole repository if its dependency reports a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;
using System.Web.Security;
using System.Collections.Specialized;

namespace Torvalio.Base.Data.Caching
{
    public class DataCache : IDataCache
    {
        private string KeyPrefix = "Torvalio_";
        private string KeySeparator = "___";
        private string ParameterSeparator = "/";

        private string _repositoryName;

        private System.Web.Caching.Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// Appends '/' and the URL-encoded text of each parameter, so a '/' inside a value cannot
        /// pass for a separator. Non-string enumerables add one segment per item: signature
        /// "GetById" with (5, {1, 2}) gives "GetById/5/1/2".
        /// </summary>
        private string CreateMethodString( string signature, object[] parameters )
        {
            string methodString = signature;
            for(int i = 0; i < parameters.Length; ++i)
            {
                // Strings are enumerable too, so they are excluded here to stay one segment
                // instead of one segment per character.
                if( parameters[i] is System.Collections.IEnumerable && !( parameters[i].GetType() == typeof( string ) ) )
                {
                    System.Collections.IEnumerable enumObject = (System.Collections.IEnumerable)parameters[i];
                    foreach( object item in enumObject )
                    {
                        methodString += ParameterSeparator + HttpUtility.UrlEncode( ConvertUtilities.ToString( item ) );
                    }
                }
                else
                    methodString += ParameterSeparator + HttpUtility.UrlEncode( ConvertUtilities.ToString( parameters[i] ) );
            }
            return methodString;
        }

        /// <summary>
        /// For repository "Users" this yields "Torvalio_Users___GetById/5/1/2";
        /// ClearRepositoryCache matches keys on the "Torvalio_Users___" start.
        /// </summary>
        private string CreateKey( string signature, object[] parameters )
        {
            return KeyPrefix + _repositoryName + KeySeparator + CreateMethodString( signature, parameters );
        }

        public DataCache( string repositoryName )
        {
            _repositoryName = repositoryName;
        }

        #region IDataCache Members

        public bool CacheEnabled
        {
            get
            {
                return true;
            }
        }

        public void ClearRepositoryCache()
        {
            StringCollection listKeys = new StringCollection();
            IDictionaryEnumerator CacheEnum = Cache.GetEnumerator();
            while( CacheEnum.MoveNext() )
            {
                if( CacheEnum.Key.ToString().StartsWith( KeyPrefix + _repositoryName + KeySeparator ) )
                {
                    listKeys.Add( CacheEnum.Key.ToString() );
                }
            }
            // Keys are collected first and removed only after the enumeration has ended.
            foreach( string key in listKeys )
            {
                Cache.Remove( key );
            }
        }

        public object GetValue( string signature, ICacheDependencyUtility cacheDependecy, params object[] parameters )
        {
            if( cacheDependecy.getHasChanged )
            {
                ClearRepositoryCache();
            }
            string key = CreateKey( signature, parameters );
            object data = Cache[key];

            // A cloneable value comes back as the result of its Clone, not the stored instance; a
            // miss returns null.
            if( data is ICloneable )
                return ( (ICloneable)data ).Clone();
            else
                return data;
        }

        public void SetValue( string signature, object value, params object[] parameters )
        {
            // Null values are never stored, so a later GetValue for that key sees a miss.
            if( value != null )
            {
                string key = CreateKey( signature, parameters );
                Cache[key] = value;
            }
        }

        #endregion
    }
}
