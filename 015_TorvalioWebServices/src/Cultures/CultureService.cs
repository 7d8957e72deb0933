/*
 * Returns all cultures from the repository to a caller with a valid session ticket, converting
 * each domain Culture into a CultureConstraints. Repository errors are logged and reported as an
 * error message.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Cultures;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Cultures
{
    public class CultureService : ICultureService
    {
        /// <summary>
        /// Fills all four fields. The wire field Display takes the domain DisplayName, so the two
        /// names differ across the boundary.
        /// </summary>
        private CultureConstraints ConvertCultureToConstraints(Culture culture)
        {
            CultureConstraints constraint = new CultureConstraints();
            constraint.CultureID = culture.CultureID;
            constraint.Display = culture.DisplayName;
            constraint.Enabled = culture.Enabled;
            constraint.Name = culture.Name;

            return constraint;
        }
		public CultureListResponseMessage ListAllCultures(RequestMessage ListMessage)
        {
            CultureListResponseMessage responseMessage = new CultureListResponseMessage();

            // The ticket is checked before the try, so a rejected call leaves Cultures null and is
            // not logged.
            if (WcfSessionPool.GetSession(ListMessage.Ticket) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }
            
            try
            {
                // No filter is applied: any authenticated call returns every culture that GetAll
                // yields.
                IList<Culture> cultures = DataAccessContext.CultureRepository.GetAll();

                responseMessage.Cultures = new List<CultureConstraints>();

                foreach (Culture culture in cultures)
                {
                    responseMessage.Cultures.Add(ConvertCultureToConstraints(culture));
                }
            }
            catch (Exception ex)
            {
                // Log the error
                WebUtilities.LogError(ex);
                responseMessage.ErrorMessage = "Error: Cannot get cultures from repository";
            }
            
            return responseMessage;
        }
    }
}
