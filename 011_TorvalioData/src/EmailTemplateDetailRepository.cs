/*
 * Caching layer over EmailTemplateDetailRepositoryNoCache, with the same interface. Each read
 * first asks DataCache for an entry keyed by a method signature string plus the call's arguments.
 * A null result counts as a miss: the value is then loaded from the uncached repository and stored
 * under the same key. Writes go straight to the uncached repository and then clear the whole
 * repository cache, so the next read of any kind reloads from the database.
 */
using System.Collections.Generic;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.EmailTemplates;
using Torvalio.Domain;

namespace Torvalio.Data
{
    public class EmailTemplateDetailRepository: IEmailTemplateDetailRepository
    {
        /// <summary>
        /// Signature constants form the first part of every cache key, so two methods called with
        /// the same arguments never share an entry.
        /// </summary>
        private const string RepositoryName = "EmailTemplateRepository";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetOneSignature = "GetOne";
        private const string GetIDByNameAndStoreIDSignature = "GetIDByNameAndStoreID";
        private const string GetAllSignature = "GetAll";
        private const string GetTableSchemaSignature = "GetTableSchema";

        /// <summary>
        /// One cache instance per repository object, named by RepositoryName; ClearRepositoryCache
        /// empties it as a whole.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Default dependency built from the names "EmailTemplateDetailLocale" and
        /// "EmailTemplateDetail"; the second constructor replaces it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "EmailTemplateDetailLocale", "EmailTemplateDetail" );
        /// <summary>
        /// All database work is delegated here; this class only adds the cache around it.
        /// </summary>
        private EmailTemplateDetailRepositoryNoCache _repository = new EmailTemplateDetailRepositoryNoCache();

        public EmailTemplateDetailRepository()
        {
        }

        /// <summary>
        /// Takes a caller-supplied dependency, while the cache and the uncached repository stay the
        /// defaults.
        /// </summary>
        public EmailTemplateDetailRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<ILocale> GetLocales( string emailTemplateID )
        {
            // Key is signature plus template ID, so each template's locale list is cached
            // separately.
            IList<ILocale> retValue = (IList<ILocale>)
                _dataCache.GetValue( GetLocalesSignature, _cacheDependency, emailTemplateID );

            if (retValue == null)
            {
                retValue = _repository.GetLocales( emailTemplateID );

                _dataCache.SetValue( GetLocalesSignature, retValue, emailTemplateID );
            }

            return retValue;
        }

        public EmailTemplateDetail Save( EmailTemplateDetail emailTemplateDetail )
        {
            // The write happens first and the cache is cleared only after it returns, so a read in
            // between cannot store data older than the write; if Save throws, the cache is left as
            // it was.
            EmailTemplateDetail retValue = _repository.Save( emailTemplateDetail );

            _dataCache.ClearRepositoryCache();

            return retValue;
        }

        public EmailTemplateDetail GetOne( Culture culture, string emailTemplateDetailID )
        {
            // Keyed by culture ID and detail ID, so one template is cached once per culture
            // because Subject and Body differ by culture.
            EmailTemplateDetail retValue = (EmailTemplateDetail)
                _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, emailTemplateDetailID );

            if (retValue == null)
            {
                // A missing template comes back as EmailTemplateDetail.Null rather than null, so
                // that result is cached too.
                retValue = _repository.GetOne( culture, emailTemplateDetailID );

                _dataCache.SetValue( GetOneSignature, retValue, culture.CultureID, emailTemplateDetailID );
            }

            return retValue;
        }

        public string GetIDByNameAndStoreID( Culture culture, string emailTemplateDetailName, string storeID )
        {
            object retValue =
                _dataCache.GetValue( GetIDByNameAndStoreIDSignature, _cacheDependency, culture.CultureID, emailTemplateDetailName, storeID );

            if (retValue == null)
            {
                // The uncached lookup returns "0" when nothing matches, so a non-null value is
                // stored and ToString below has something to convert.
                retValue = _repository.GetIDByNameAndStoreID( culture, emailTemplateDetailName, storeID );

                _dataCache.SetValue( GetIDByNameAndStoreIDSignature, retValue, culture.CultureID, emailTemplateDetailName, storeID );
            }

            return retValue.ToString();
        }

        public void Delete( string emailTemplateDetailID )
        {
            _repository.Delete( emailTemplateDetailID );

            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );

            _dataCache.ClearRepositoryCache();
        }

        public IList<EmailTemplateDetail> GetAll( Culture culture, string sortBy, string storeID )
        {
            // Sort text is part of the key, so for example sorting by "EmailTemplateDetailName"
            // and by "StoreID" for the same store and culture produce two separate entries.
            IList<EmailTemplateDetail> retValue = (IList<EmailTemplateDetail>)
                _dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy, storeID );

            if (retValue == null)
            {
                retValue = _repository.GetAll( culture, sortBy, storeID );

                _dataCache.SetValue( GetAllSignature, retValue, culture.CultureID, sortBy, storeID );
            }

            return retValue;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Schema does not depend on any argument, so a single entry serves every caller.
            IList<TableSchemaItem> retValue = (IList<TableSchemaItem>)
                _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (retValue == null)
            {
                retValue = _repository.GetTableSchema();

                _dataCache.SetValue( GetTableSchemaSignature, retValue );
            }

            return retValue;
        }
    }
}
