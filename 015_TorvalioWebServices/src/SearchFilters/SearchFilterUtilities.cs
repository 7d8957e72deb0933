/*
 * Translates web-service search filter constraints into the domain SearchFilter that repository
 * searches use. ConvertConstraintToSearchFilter maps the filter type through
 * ConvertSearchFilterType, then passes the field name and both values through unchanged.
 */
using System;

using Torvalio.Base.Domain;

namespace Torvalio.WebServices.SearchFilters
{
    public static class SearchFilterUtilities
    {
        public static SearchFilter.SearchFilterType ConvertSearchFilterType( SearchFilterConstraints.FilterType searchType )
        {
            // Starts at None, so any FilterType value not matched below converts to None rather
            // than failing.
            SearchFilter.SearchFilterType type = SearchFilter.SearchFilterType.None;
            if ( searchType == SearchFilterConstraints.FilterType.Boolean )
                type = SearchFilter.SearchFilterType.Boolean;
            else if ( searchType == SearchFilterConstraints.FilterType.Date )
                type = SearchFilter.SearchFilterType.Date;
            else if ( searchType == SearchFilterConstraints.FilterType.Text )
                type = SearchFilter.SearchFilterType.Text;
            else if ( searchType == SearchFilterConstraints.FilterType.ValueRange )
                type = SearchFilter.SearchFilterType.ValueRange;
            return type;
        }

        public static SearchFilter ConvertConstraintToSearchFilter( SearchFilterConstraints constraints )
        {
            // A null constraints argument throws NullReferenceException here, when SearchType is
            // read.
            SearchFilter.SearchFilterType filterType = ConvertSearchFilterType( constraints.SearchType );
            SearchFilter filter = new SearchFilter( filterType, constraints.FieldName, constraints.Value1, constraints.Value2 );

            return filter;
        }
    }
}
