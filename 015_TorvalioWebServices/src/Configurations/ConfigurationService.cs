/*
 * Exposes a service operation that checks the caller's session ticket, then searches
 * configurations for a culture and returns them as serializable constraint objects.
 * ListConfigurations resolves the culture and runs the search with the request's filter field and
 * first value. It hands each domain Configuration to ConvertConfigurationToConstraints, which
 * copies the scalar settings, translates the type enum and rebuilds the value and description
 * lists. Failures after authentication are logged and reported through ErrorMessage instead of
 * being thrown to the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using Torvalio.Deluxe.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.DataInterfaces;
using Torvalio.WebAppLib;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebUI;


namespace Torvalio.WebServices.Configurations
{
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Builds a wire object from a domain configuration. Both Values and Descriptions must be
        /// non-null, because foreach over null throws; in ListConfigurations that exception ends in
        /// the generic error message.
        /// </summary>
        private ConfigurationConstraints ConvertConfigurationToConstraints(Configuration config)
        {
            ConfigurationConstraints constraint = new ConfigurationConstraints();

            constraint.ConfigID = config.ConfigID;

            // The two enums are matched member by member rather than cast, so a domain type with
            // no listed counterpart maps to Unknow instead of to an undefined numeric value.
            if (config.ConfigType == Configuration.ConfigurationType.DropDown)
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.DropDown;
            else if (config.ConfigType == Configuration.ConfigurationType.RadioButton)
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.RadioButton;
            else if (config.ConfigType == Configuration.ConfigurationType.TextBox)
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.TextBox;
            else if (config.ConfigType == Configuration.ConfigurationType.Upload)
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.Upload;
            else if (config.ConfigType == Configuration.ConfigurationType.UserControl)
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.UserControl;
            else
                constraint.ConfigType = ConfigurationConstraints.ConfigurationType.Unknow;


            constraint.DisplayUserControl = config.DisplayUserControl;
            constraint.EnablerConfigName = config.EnablerConfigName;
            constraint.FieldValidation = config.FieldValidation;
            constraint.Name = config.Name;
            constraint.Searchable = config.Searchable;
            constraint.SelectionValues = config.SelectionValues;
            constraint.SelectionNames = config.SelectionNames;
            constraint.SelectionImages = config.SelectionImages;
            constraint.ParentConfigName = config.ParentConfigName;

            // Each value and description is rebuilt as its own constraint object, carrying only
            // the fields assigned below. For example, a value with CultureID "1" and StoreID "0"
            // becomes one ConfigurationValueConstraints holding those same strings and its
            // ItemValue.
            constraint.ConfigurationValues = new List<ConfigurationValueConstraints>();
            foreach (ConfigurationValue value in config.Values)
            {
                ConfigurationValueConstraints valueConstraint = new ConfigurationValueConstraints();
                valueConstraint.CultureID = value.CultureID;
                valueConstraint.ItemValue = value.ItemValue;
                valueConstraint.StoreID = value.StoreID;

                constraint.ConfigurationValues.Add(valueConstraint);
            }

            constraint.ConfigurationDescriptions = new List<ConfigurationDescriptionConstraints>();
            foreach (ConfigurationDescription description in config.Descriptions)
            {
                ConfigurationDescriptionConstraints descriptionConstraint = new ConfigurationDescriptionConstraints();
                descriptionConstraint.CultureID = description.CultureID;
                descriptionConstraint.Description = description.Description;
                descriptionConstraint.DisplayName = description.DisplayName;
                descriptionConstraint.Keyword = description.Keyword;
                descriptionConstraint.MainGroup = description.MainGroup;
                descriptionConstraint.SubGroup = description.SubGroup;

                constraint.ConfigurationDescriptions.Add(descriptionConstraint);
            }

            return constraint;
        }

        public ConfigurationListResponseMessage ListConfigurations(ConfigurationListRequestMessage ListMessage)
        {
            ConfigurationListResponseMessage responseMessage = new ConfigurationListResponseMessage();

            // The ticket is checked before the try block, so a failed check returns only the error
            // text, with Configurations left null and nothing logged.
            if (WcfSessionPool.GetSession(ListMessage.Ticket) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }
            
            try
            {
                // Search with the default filter about the configID
                string[] names = { ListMessage.SearchFilter.FieldName};

                // Only FieldName and Value1 of the search filter are used. The field name is
                // passed as a one-element array, together with the literal "ConfigID" and the
                // resolved culture, and no paging indices are passed.
                Culture culture = DataAccessContext.CultureRepository.GetOne(ListMessage.CultureID);

                // Search config
                IList<Configuration> configurations = DataAccessContext.ConfigurationRepository.SearchConfiguration(
                    culture, "ConfigID", ListMessage.SearchFilter.Value1, names);

                // Add configurations to responseMessage
                responseMessage.Configurations = new List<ConfigurationConstraints>();
                // Configurations is assigned before this loop, so an exception during conversion
                // leaves a partial list in the response alongside the error message.
                foreach (Configuration config in configurations)
                {
                    responseMessage.Configurations.Add(ConvertConfigurationToConstraints(config));
                }

            }
            catch (Exception ex)
            {
                // Log the error
                WebUtilities.LogError(ex);
                responseMessage.ErrorMessage = "Error: Cannot get configurations from repository";
            }

            return responseMessage;
        }


    }
}
