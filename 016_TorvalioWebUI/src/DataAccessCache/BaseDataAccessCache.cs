/*
 * Memoizes data-access calls for the cache classes that derive from this one. Each CachedMethod
 * overload takes a method name, a delegate of matching signature and its arguments. It finds or
 * creates one DictionaryCache per method name, turns the arguments into a string key, and calls
 * the delegate only when that key has no stored result. The per-method caches live in the ASP.NET
 * runtime cache under names built from the class name, so they are shared by every request in the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Caching;
using Torvalio.DataAccessLib;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.DataAccessCache
{
    internal class BaseDataAccessCache
    {
        /// <summary>
        /// There is one delegate type per argument shape that the CachedMethod overloads accept,
        /// and a data-access method group converts to whichever one matches its parameters.
        /// </summary>
        public delegate object MethodNoParameter();
        public delegate object MethodString( string param1 );
        public delegate object MethodBool( bool param1 );
        public delegate object MethodStringString( string param1, string param2 );
        public delegate object MethodStringBool( string param1, bool param2 );
        public delegate object MethodStringStringFlagFilter( string param1, string param2, FlagFilter param3 );
        public delegate object MethodStringStringStringFlagFilter( string param1, string param2, string param3, FlagFilter param4 );
        public delegate object MethodStringStringStringFlagFilterIntIntOutInt( string param1, string param2, string param3, FlagFilter param4, int param5, int param6, out int outParam1 );
        public delegate bool MethodString_Bool( string param1 );

        /// <summary>
        /// Maps each method name to its cache. Access is guarded by locking on this dictionary in
        /// GetCachedObject and ClearCache.
        /// </summary>
        private Dictionary<string, IDictionaryCache> _cacheObjects = new Dictionary<string, IDictionaryCache>();

        private string _className;

        /// <summary>
        /// Creates a method's cache on first use, named the class name plus "Cache_" plus the
        /// method name; class "AdminMenuAdvancedAccess" and method "GetAll" give
        /// "AdminMenuAdvancedAccessCache_GetAll". The lock keeps two requests from each creating a
        /// cache for the same name.
        /// </summary>
        private IDictionaryCache GetCachedObject( string methodName )
        {
            lock ( _cacheObjects )
            {
                if ( !_cacheObjects.ContainsKey( methodName ) )
                {
                    _cacheObjects[methodName] = new DictionaryCache<string, object>( _className + "Cache_" + methodName );
                }

                return _cacheObjects[methodName];
            }
        }

        /// <summary>
        /// Joins the arguments with underscores and adds none at the end: ("1", "Name") gives
        /// "1_Name" and a single "7" gives "7". A null argument adds nothing, so ("1", null) gives
        /// "1_".
        /// </summary>
        protected string GenerateKey( params string[] parameters )
        {
            StringBuilder key = new StringBuilder();
            for ( int i = 0; i < parameters.Length; i++ )
            {
                key.Append( parameters[i] );

                if ( i + 1 < parameters.Length )
                    key.Append( "_" );
            }

            return key.ToString();
        }

        /// <summary>
        /// className prefixes every cache name, so two derived classes need different names to keep
        /// their entries apart.
        /// </summary>
        public BaseDataAccessCache( string className )
        {
            _className = className;
        }

        /// <summary>
        /// Clears each method's dictionary from the runtime cache, then forgets the method names so
        /// that later calls start new caches.
        /// </summary>
        public virtual void ClearCache()
        {
            lock ( _cacheObjects )
            {
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)_cacheObjects.GetEnumerator();

                while ( enumerator.MoveNext() )
                {
                    IDictionaryCache cache = (IDictionaryCache)enumerator.Value;
                    cache.ClearCache();
                }

                _cacheObjects.Clear();
            }
        }

        protected object CachedMethod( string methodName, MethodNoParameter method )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );
            // With no arguments there is a single entry under the fixed key "Default".
            string key = "Default";

            object returnValue = cache[key];

            // A null result reads the same as a missing entry, so a call that returns null is
            // repeated on every request.
            if ( returnValue == null )
            {
                returnValue = method();
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected object CachedMethod( string methodName, MethodString method, string param1 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1 );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1 );
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected object CachedMethod( string methodName, MethodBool method, bool param1 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            // The bool becomes "True" or "False" in the key.
            string key = GenerateKey( param1.ToString() );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1 );
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected bool CachedMethodBool( string methodName, MethodString_Bool method, string param1 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1 );

            // A missing key is detected with ContainsKey because the stored value is unboxed to
            // bool, and that cast would fail on a null.
            if ( cache.ContainsKey( key ) )
            {
                return (bool)cache[key];
            }
            else // not cached
            {
                // For one non-null argument the key equals param1, so the delegate receives the
                // caller's string.
                bool returnValue = method( key );
                cache[key] = returnValue;
                return returnValue;
            }
        }

        protected object CachedMethod( string methodName, MethodStringString method, string param1, string param2 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1, param2 );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1, param2 );
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected object CachedMethod( string methodName, MethodStringBool method, string param1, bool param2 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1, param2.ToString() );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1, param2 );
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected object CachedMethod( string methodName, MethodStringStringFlagFilter method, string param1, string param2, FlagFilter param3 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1, param2, param3.ToString() );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1, param2, param3 );
                cache[key] = returnValue;
            }

            return returnValue;
        }
        protected object CachedMethod( string methodName, MethodStringStringStringFlagFilter method, string param1, string param2, string param3, FlagFilter param4 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            string key = GenerateKey( param1, param2, param3, param4.ToString() );
            object returnValue = cache[key];

            if ( returnValue == null )
            {
                returnValue = method( param1, param2, param3, param4 );
                cache[key] = returnValue;
            }

            return returnValue;
        }

        protected object CachedMethod( string methodName, MethodStringStringStringFlagFilterIntIntOutInt method, string param1, string param2, string param3, FlagFilter param4, int param5, int param6, out int outParam1 )
        {
            DictionaryCache<string, Object> cache = (DictionaryCache<string, Object>)GetCachedObject( methodName );

            // All six inputs, including the two int arguments, form the key, so each distinct pair
            // of int values is cached on its own.
            string key = GenerateKey(
                 param1,
                 param2,
                 param3,
                 param4.ToString(),
                 param5.ToString(),
                 param6.ToString() );
            // The result and the out value are stored together as one Pair so that a hit can
            // restore both.
            Pair pair;

            // Here a hit is detected with ContainsKey, so even a null result is kept and is not
            // fetched again.
            if ( cache.ContainsKey( key ) )
            {
                pair = (Pair)cache[key];
            }
            else
            {
                // not cached
                object returnValue = method(
                   param1,
                   param2,
                   param3,
                   param4,
                   param5,
                   param6,
                   out outParam1 );

                pair = new Pair( returnValue, outParam1 );
                cache[key] = pair;
            }

            // On both paths the out value comes from the pair, so a stored count of 42 is returned
            // as outParam1 without calling the method.
            outParam1 = (int)pair.Second;
            return pair.First;
        }

    }
}
