/*
 * Supplies mail settings to the base mail sender from the current request's store, converting that
 * store's single-culture configuration values into MailSettings.
 */
using System;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Domain.Stores;
using System.Collections.Specialized;

namespace Torvalio.Domain.SystemServices
{
    public class StoreMailSendService : BaseNetMailSendService
    {
        protected override Torvalio.Shared.Domain.SystemServices.MailSettings GetMailSettings()
        {
            NameValueCollection nameValueCollection;
            try
            {
                nameValueCollection = DataAccessContext.Configurations.GetNameValueCollectionSingleCultureByStore( new StoreRetriever().GetStore() );
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                nameValueCollection = new NameValueCollection();
            }

            return new Torvalio.Shared.Domain.SystemServices.MailSettings( nameValueCollection );
        }
    }
}
