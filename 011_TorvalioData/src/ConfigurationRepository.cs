/*
 * Wraps ConfigurationRepositoryNoCache with a per-repository DataCache. Each read first looks up a
 * result keyed by an operation name plus its arguments. On a miss it runs the uncached query and
 * stores what comes back. Each write goes straight to the uncached repository and then clears this
 * repository's whole cache, so later reads reload from the database. Reads pass the cache
 * dependency to GetValue; by default it names the Configuration, ConfigurationValue and
 * ConfigurationDescription tables.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;

namespace Torvalio.Data
{
	public class ConfigurationRepository : IConfigurationRepository
	{
		public ConfigurationRepository()
		{
		}

		/// <summary>
		/// Replaces the dependency built by the field initializer; the parameterless constructor
		/// keeps that three-table default.
		/// </summary>
		public ConfigurationRepository( ICacheDependencyUtility cacheDependency )
		{
			_cacheDependency = cacheDependency;
		}

		public void DeleteAll()
		{
			_repository.DeleteAll();
			// The cache is cleared only after the underlying call returns, which every write
			// method here repeats; if that call throws, cached entries stay as they were.
			_dataCache.ClearRepositoryCache();
		}

		public Configuration Save( Configuration configuration )
		{
			Configuration result = _repository.Save( configuration );
			_dataCache.ClearRepositoryCache();
			return result;
		}

		public Configuration UpdateValue( Configuration configuration, string newValue )
		{
			Configuration result = _repository.UpdateValue( configuration, newValue );
			_dataCache.ClearRepositoryCache();
			return result;
		}

		public Configuration UpdateValue( Configuration configuration, string newValue, Store store )
		{
			Configuration result = _repository.UpdateValue( configuration, newValue, store );
			_dataCache.ClearRepositoryCache();
			return result;
		}

		public Configuration UpdateValue( Culture culture, Configuration configuration, string newValue )
		{
			Configuration result = _repository.UpdateValue( culture, configuration, newValue );
			_dataCache.ClearRepositoryCache();
			return result;
		}

		public Configuration UpdateValue( Culture culture, Configuration configuration, string newValue, Store store )
		{
			Configuration result = _repository.UpdateValue( culture, configuration, newValue, store );
			_dataCache.ClearRepositoryCache();
			return result;
		}

		public IList<Configuration> GetAll()
		{
			// A null from the cache counts as a miss; the uncached list is then stored under
			// GetAllSignature with no extra key parts.
			IList<Configuration> result = (IList<Configuration>) _dataCache.GetValue( GetAllSignature, _cacheDependency );
			if ( result == null )
			{
				result = _repository.GetAll();
				_dataCache.SetValue( GetAllSignature, result );
			}
			return result;
		}

		public IList<Configuration> SearchConfiguration( Culture culture, string sortBy, string searchTerm, string[] searchFieldList )
		{
			// The culture is part of the cache key, so searches differing only by culture keep
			// separate cached entries. A null searchFieldList makes String.Join throw before any
			// lookup.
			Pair paramsList = (Pair) _dataCache.GetValue( SearchConfigurationSignature, _cacheDependency, culture.CultureID, sortBy, searchTerm, String.Join( ",", searchFieldList ) );

			// The cached value is a Pair whose First holds the result list; Second is never set
			// here.
			if ( paramsList == null )
			{
				paramsList = new Pair();
				paramsList.First = _repository.SearchConfiguration( culture, sortBy, searchTerm, searchFieldList );
				_dataCache.SetValue( SearchConfigurationSignature, paramsList, culture.CultureID, sortBy, searchTerm, String.Join( ",", searchFieldList ) );
			}

			return (IList<Configuration>) paramsList.First;

		}

		public IList<Configuration> GetByParentConfigName( string configName )
		{
			// configName is part of the key, so each parent name gets its own cached entry; a miss
			// stores the uncached list under that same key.
			IList<Configuration> result =
				(IList<Configuration>) _dataCache.GetValue( GetByParentConfigNameSignature, _cacheDependency, configName );

			if ( result == null )
			{
				result = _repository.GetByParentConfigName( configName );
				_dataCache.SetValue( GetByParentConfigNameSignature, result, configName );
			}
			return result;
		}

		public IList<Configuration> GetByEnablerConfigName( string configName )
		{
			// Same cache-aside pattern as GetByParentConfigName, keyed by the enabler name.
			IList<Configuration> result =
				(IList<Configuration>) _dataCache.GetValue( GetByEnablerConfigNameSignature, _cacheDependency, configName );

			if ( result == null )
			{
				result = _repository.GetByEnablerConfigName( configName );
				_dataCache.SetValue( GetByEnablerConfigNameSignature, result, configName );
			}
			return result;
		}

		public void DeleteConfigValueByStoreID( string storeID )
		{
			_repository.DeleteConfigValueByStoreID( storeID );
			_dataCache.ClearRepositoryCache();
		}

		private const string RepositoryName = "ConfigurationRepository";
		/// <summary>
		/// One DataCache per repository instance, named by RepositoryName; ClearRepositoryCache in
		/// the write methods empties it.
		/// </summary>
		private DataCache _dataCache = new DataCache( RepositoryName );

		/// <summary>
		/// These signatures form the operation part of each cache key and must stay distinct so the
		/// four reads never share an entry.
		/// </summary>
		private const string GetAllSignature = "GetAll";
		private const string SearchConfigurationSignature = "SearchConfiguration";
		private const string GetByParentConfigNameSignature = "GetByParentConfigName";
		private const string GetByEnablerConfigNameSignature = "GetByEnablerConfigName";

		private ConfigurationRepositoryNoCache _repository = new ConfigurationRepositoryNoCache();
		/// <summary>
		/// Default dependency naming the three configuration tables, passed to every GetValue call.
		/// </summary>
		private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
			"Configuration", "ConfigurationValue", "ConfigurationDescription" );
	}
}
