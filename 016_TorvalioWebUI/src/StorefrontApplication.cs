using System;
using System.Web;
using Torvalio.WebServices;

namespace Torvalio.WebUI
{
    /// <summary>
    /// The storefront's start, named in the site's Global.asax: registers the repositories as the
    /// back-office service does, sets the data layer up as the master pages do and hands the
    /// domain registration key to it; the payment module (where one is installed) hears of each step.
    /// </summary>
    public class StorefrontApplication : HttpApplication
    {
        protected void Application_Start( object sender, EventArgs e )
        {
            PaymentModuleSetup paymentModule = new PaymentModuleSetup();
            paymentModule.ProcessApplicationStarted();
            TorvalioCartWebServices.SetUpDataContext();
            if ( new DatabaseConnectionService().TryConnect() )
                paymentModule.ProcessDatabaseConnected();
            ConfigurationHelper.SetDomainRegistrationKey();
        }
    }
}
