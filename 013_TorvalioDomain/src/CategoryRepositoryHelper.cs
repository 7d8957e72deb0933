/*
 * Routes category-style queries to either the category repository or the department repository,
 * chosen by the simple name of the type given at construction. Each method repeats the same
 * two-way check. For any other type name, each method returns null rather than throwing.
 */
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Products;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.Base;

namespace Torvalio.Domain
{
    public class CategoryRepositoryHelper
    {
        /// <summary>
        /// Only its Name is compared, so any type named "Category" or "Department" in any namespace
        /// selects that repository.
        /// </summary>
        System.Type _type;

        public CategoryRepositoryHelper( System.Type type )
        {
            _type = type;
        }

        // Note : Generic repository does not work for GetOne cause of no where type is available
        public IBaseCategory GetOne( Culture culture, string ID )
        {
            // Exact, case-sensitive match on the simple type name.
            if ( _type.Name == "Category" )
            {
                return DataAccessContext.CategoryRepository.GetOne( culture, ID ); // Return Category Object
            }
            else if ( _type.Name == "Department" )
            {
                return DataAccessContext.DepartmentRepository.GetOne( culture, ID ); // Return Department Object
            }

            return null;
        }

        /// <summary>
        /// Same dispatch as GetOne. An unrecognised type gives null, not an empty list.
        /// </summary>
        public IList<ILocale> GetLocales( string ID )
        {
            if ( _type.Name == "Category" )
            {
                return DataAccessContext.CategoryRepository.GetLocales( ID );
            }
            else if ( _type.Name == "Department" )
            {
                return DataAccessContext.DepartmentRepository.GetLocales( ID );
            }
            
            return null;
        }

        public IList<IBaseCategory> GetByRootID( 
            Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            if ( _type.Name == "Category" )
            {
                // The repository result is cast to IList<IBaseCategory>, so the cast succeeds only
                // if the returned object implements that interface.
                return (IList<IBaseCategory>) DataAccessContext.CategoryRepository.GetByRootID( 
                    culture, rootID, sortBy, isEnabled );
            }
            else if ( _type.Name == "Department" )
            {
                return ( IList<IBaseCategory> ) DataAccessContext.DepartmentRepository.GetByRootID(
                    culture, rootID, sortBy, isEnabled );
            }

            return null;
        }
    }
}
