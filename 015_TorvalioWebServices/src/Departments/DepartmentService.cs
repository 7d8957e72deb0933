/*
 * Lists the departments under a root for a given culture through the web service. ListDepartments
 * checks the request ticket, resolves the culture from CultureID, converts the filter constraints,
 * searches DepartmentRepository by RootID and maps each result with
 * ConvertDepartmentToConstraints. The same Culture object goes to both the search and the mapper,
 * so the localized meta text matches the culture of the search. Exceptions after the ticket check
 * are logged and turned into ErrorMessage.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.WebAppLib;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Departments
{
    public class DepartmentService : IDepartmentService
    {
        /// <summary>
        /// Copies the department fields one by one. Only MetaDescription and MetaKeyword are
        /// resolved through culture; every other value is taken as the Department already holds it.
        /// </summary>
        private DepartmentConstraints ConvertDepartmentToConstraints( Department department, Culture culture )
        {
            DepartmentConstraints con = new DepartmentConstraints();

            con.DepartmentID = department.DepartmentID;
            con.DepartmentListLayoutPath = department.DepartmentListLayoutPath;
            con.Description = department.Description;
            con.DiscountGroupID = department.DiscountGroupID;
            con.ImageFile = department.ImageFile;
            con.IsEnabled = department.IsEnabled;
            con.MetaDescription = department.GetMetaDescription( culture );
            con.MetaKeyword = department.GetMetaKeyword( culture );
            con.Name = department.Name;
            con.Other1 = department.Other1;
            con.Other2 = department.Other2;
            con.Other3 = department.Other3;
            con.Other4 = department.Other4;
            con.Other5 = department.Other5;
            con.ParentDepartmentID = department.ParentDepartmentID;
            con.ProductListLayoutPath = department.ProductListLayoutPath;
            con.RootID = department.RootID;
            con.SortOrder = department.SortOrder;
            con.UrlName = department.UrlName;
            con.IsAnchor = department.IsAnchor;
            con.ImageAlt = department.ImageAlt;
            con.ImageTitle = department.ImageTitle;
            con.IsShowNewArrival = department.IsShowNewArrival;
            con.NewArrivalAmount = department.NewArrivalAmount;

            return con;
        }

        public DepartmentListResponseMessage ListDepartments( DepartmentListRequestMessage ListMessage )
        {
            DepartmentListResponseMessage responseMessage = new DepartmentListResponseMessage();

            // If no session exists for the ticket, the call returns at once with Departments
            // unassigned.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";

                return responseMessage;
            }

            try
            {
                SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                // The culture is looked up before the search because both SearchDepartmentByRootID
                // and the mapper need the Culture object, not the ID string.
                Culture culture = DataAccessContext.CultureRepository.GetOne( ListMessage.CultureID );
                // Unlike the customer and gift certificate searches, no start or end index is
                // passed here, so this department list is not paged.
                IList<Department> departments = DataAccessContext.DepartmentRepository.SearchDepartmentByRootID( culture, "DepartmentID", searchFilter, ListMessage.RootID );

                responseMessage.Departments = new List<DepartmentConstraints>();

                foreach ( Department department in departments )
                {
                    responseMessage.Departments.Add( ConvertDepartmentToConstraints( department, culture ) );
                }
            }
            catch ( Exception exc )
            {
                WebUtilities.LogError( exc );
                responseMessage.ErrorMessage = "Error: Cannot get departments from repository";
            }

            return responseMessage;
        }
    }
}
