using System.Collections;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Like is a Text search: the field contains the value.
    /// </summary>
    public enum SearchFilterType
    {
        None,
        Text,
        Like,
        Boolean,
        ValueRange,
        Date
    }

    /// <summary>
    /// The filter taken as its parts, for callers that hold no SearchFilter; the text and
    /// parameters are SearchFilterHelperNew's.
    /// </summary>
    public static class SearchFilterHelper
    {
        public static string CreateCommandWithWhere( SearchFilterType filterType, string fieldName,
            string value1, string value2, ArrayList dbParametersToAppend )
        {
            SearchFilter.SearchFilterType type = ( filterType == SearchFilterType.Like ) ?
                SearchFilter.SearchFilterType.Text :
                EnumUtilities<SearchFilter.SearchFilterType>.Parse( filterType.ToString() );

            return new SearchFilterHelperNew().CreateCommandWithWhere(
                new SearchFilter( type, fieldName, value1, value2 ), fieldName, dbParametersToAppend );
        }
    }
}
