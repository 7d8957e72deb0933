/*
 * Declares storage for e-mail template details: read locales, save, fetch by culture and ID,
 * resolve an ID by name within a store, delete with locale cleanup, and list per store.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.EmailTemplates;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IEmailTemplateDetailRepository
    {
        IList<ILocale> GetLocales( string emailTemplateDetailID );
        EmailTemplateDetail Save( EmailTemplateDetail emailTemplateDetail );
        EmailTemplateDetail GetOne( Culture culture, string emailTemplateDetailID );
        /// <summary>
        /// Needs both a template name and a store ID, so the same name can resolve to different IDs
        /// in different stores.
        /// </summary>
        string GetIDByNameAndStoreID( Culture culture, string emailTemplateDetailName, string storeID );
        void Delete( string emailTemplateDetailID );
        void DeleteLocalesByCultureID( string cultureID );
        IList<EmailTemplateDetail> GetAll( Culture culture, string sortBy, string storeID );
        IList<TableSchemaItem> GetTableSchema();
    }
}
