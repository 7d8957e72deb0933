/*
 * Forwards every mapping operation of IGoogleFeedMappingRepository to one of two data access
 * objects. Spec mapping calls go to a GoogleSpecMappingAccess and option mapping calls go to a
 * GoogleOptionMappingAccess. The class holds no cache. GoogleFeedMappingRepository wraps it and
 * adds caching, and results come back from the access objects unchanged.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Data.Implementation;

namespace Torvalio.Data
{
    public class GoogleFeedMappingRepositoryNoCache : IGoogleFeedMappingRepository
    {
        #region Attributes

        /// <summary>
        /// Each repository instance creates its own pair of access objects, and the spec and option
        /// halves share no state.
        /// </summary>
        private GoogleSpecMappingAccess _specMappingAccess = new GoogleSpecMappingAccess();
        private GoogleOptionMappingAccess _optionMappingAccess = new GoogleOptionMappingAccess();

        #endregion

        #region IGoogleFeedMappingSpecRepository Members

        /// <summary>
        /// The culture travels with the mapping to the access object, which returns the mapping it
        /// saved.
        /// </summary>
        public GoogleSpecMapping SaveGoogleSpecMapping( Culture culture, GoogleSpecMapping googleSpecMapping )
        {
            return _specMappingAccess.Save( culture, googleSpecMapping );
        }

        public IList<TableSchemaItem> GetGoogleSpecMappingTableSchema()
        {
            return _specMappingAccess.GetTableSchema();
        }

        public void DeleteGoogleSpecMapping( string googleFeedTagValueID, string specificationValue )
        {
            _specMappingAccess.Delete( googleFeedTagValueID, specificationValue );
        }

        /// <summary>
        /// The old tag value ID and old spec value are handed to the access object along with the
        /// new mapping, and whatever mapping it returns is passed back as is.
        /// </summary>
        public GoogleSpecMapping UpdateGoogleSpecMapping( Culture culture, string oldTagValueID,
            string oldSpecValue, GoogleSpecMapping newGoogleSpecMapping )
        {
            return _specMappingAccess.Update( culture, oldTagValueID, oldSpecValue, newGoogleSpecMapping );
        }

        /// <summary>
        /// Looks up one mapping by culture, tag value ID and specification item value; what the
        /// access object returns, including null, goes straight back to the caller.
        /// </summary>
        public GoogleSpecMapping GetOneGoogleSpecMapping( Culture culture, string googleFeedTagValueID, string specificationItemValue )
        {
            return _specMappingAccess.GetOne( culture, googleFeedTagValueID, specificationItemValue );
        }

        public IList<GoogleSpecMapping> GetAllGoogleSpecMapping( Culture culture )
        {
            return _specMappingAccess.GetAll( culture );
        }

        /// <summary>
        /// howManyItems is set to zero here and then given to the access call as an out argument.
        /// That call assigns the total count the caller receives, and the list and count pass
        /// through unchanged.
        /// </summary>
        public IList<GoogleSpecMapping> SearchGoogleSpecMapping( Culture culture, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            IList<GoogleSpecMapping> returnValue = _specMappingAccess.SearchGoogleSpecMapping(
                culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );

            return returnValue;
        }
        #endregion

        #region IGoogleFeedMappingOptionRepository Members

        public GoogleOptionMapping SaveGoogleOptionMapping( Culture culture, GoogleOptionMapping googleOptionMapping )
        {
            return _optionMappingAccess.Save( culture, googleOptionMapping );
        }

        public IList<TableSchemaItem> GetGoogleOptionMappingTableSchema()
        {
            return _optionMappingAccess.GetTableSchema();
        }

        /// <summary>
        /// Delete takes only the two key IDs and no culture, matching the access object's Delete.
        /// </summary>
        public void DeleteGoogleOptionMapping( string googleFeedTagID, string optionGroupID )
        {
            _optionMappingAccess.Delete( googleFeedTagID, optionGroupID );
        }

        public GoogleOptionMapping UpdateGoogleOptionMapping( Culture culture, string oldGoogleFeedTagID,
            string oldOptionGroupID, GoogleOptionMapping newGoogleOptionMapping )
        {
            return _optionMappingAccess.Update( culture, oldGoogleFeedTagID, oldOptionGroupID, newGoogleOptionMapping );
        }

        public GoogleOptionMapping GetOneGoogleOptionMapping( Culture culture, string googleFeedTagID, string optionGroupID )
        {
            return _optionMappingAccess.GetOne( culture, googleFeedTagID, optionGroupID );
        }

        public IList<GoogleOptionMapping> GetAllGoogleOptionMapping( Culture culture )
        {
            return _optionMappingAccess.GetAll( culture );
        }

        /// <summary>
        /// Same out-parameter pattern as the spec search: the access call overwrites the zero with
        /// its own count.
        /// </summary>
        public IList<GoogleOptionMapping> SearchGoogleOptionMapping( Culture culture, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            IList<GoogleOptionMapping> returnValue = _optionMappingAccess.SearchGoogleOptionMapping(
                culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );

            return returnValue;
        }

        #endregion
    }
}
