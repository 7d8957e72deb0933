/*
 * Declares the WCF service contract for configurations, with one operation that takes a
 * configuration list request and returns a configuration list response.
 */
#region Application Assemblies
using System.ServiceModel;
using System.ServiceModel.Web;
using Torvalio.Domain.Stores;
using Torvalio.WebServices.Configurations;
#endregion

namespace Torvalio.WebServices.Configurations
{
    [ServiceContract( Name = "IConfigurationService" )]
    public interface IConfigurationService
    {
        [OperationContract]
        ConfigurationListResponseMessage ListConfigurations( ConfigurationListRequestMessage ListMessage );
    }
}
