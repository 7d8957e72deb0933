/*
 * Turns one SearchFilter into a SQL condition with named placeholders and appends the matching
 * parameter values to the caller's list. CreateCommandNoPrefix builds the bare condition according
 * to the filter type. The public methods prefix it with AND or WHERE, and the WHERE forms can add
 * an extra condition. Values are added to the list in the same order as their placeholders appear
 * in the text.
 */
using System;
using System.Collections;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Base.Data
{
    public class SearchFilterHelperNew
    {
        /// <summary>
        /// Returns an empty string, and adds no parameters, when the filter yields no condition:
        /// blank text, an unparsable boolean, both range ends blank, or an unhandled type. Value1
        /// and Value2 are trimmed directly, so the text, range and date cases need them to be
        /// non-null.
        /// </summary>
        private string CreateCommandNoPrefix( SearchFilter searchFilter, string sqlField, ArrayList dbParametersToAppend )
        {
            string command = string.Empty;
            bool testBool;
            bool firstValConverted = false;
            DateTime tempDateTime;

            // The placeholder name always comes from FieldName, so sqlField can be a qualified
            // column such as "t.Price" while the parameter stays "@Price".
            if( string.IsNullOrEmpty( sqlField ) )
                sqlField = searchFilter.FieldName;

            switch(searchFilter.FilterType)
            {
                case SearchFilter.SearchFilterType.Text:
                    if( !string.IsNullOrEmpty( searchFilter.Value1.Trim() ) )
                    {
                        command = String.Format( " {0} LIKE @{1} ", sqlField, searchFilter.FieldName );
                        // The value is wrapped in % for a contains match after its brackets are
                        // escaped.
                        dbParametersToAppend.Add( DataAccess.CreateParameterString( "%" + ReplaceSpecialCharecter( searchFilter.Value1.Trim() ) + "%" ) );
                    }
                    break;
                case SearchFilter.SearchFilterType.Boolean:
                    if( bool.TryParse( searchFilter.Value1, out testBool ) )
                    {
                        command = String.Format( " {0} = @{1} ", sqlField, searchFilter.FieldName );
                        dbParametersToAppend.Add( DataAccess.CreateParameterBool( testBool ) );
                    }
                    break;
                case SearchFilter.SearchFilterType.ValueRange:
                    if( !String.IsNullOrEmpty( searchFilter.Value1.Trim() ) )
                    {
                        command += String.Format( " {0} >= @{1} ", sqlField, searchFilter.FieldName );
                        dbParametersToAppend.Add( DataAccess.CreateParameterDouble( Convert.ToDouble( searchFilter.Value1.Trim() ) ) );
                        firstValConverted = true;
                    }

                    if( !String.IsNullOrEmpty( searchFilter.Value2.Trim() ) )
                    {
                        if( firstValConverted )
                            command += "AND ";
                        command += String.Format( " {0} <= @{1} ", sqlField, searchFilter.FieldName + "1" );
                        dbParametersToAppend.Add( DataAccess.CreateParameterDouble( Convert.ToDouble( searchFilter.Value2.Trim() ) ) );
                    }
                    break;
                case SearchFilter.SearchFilterType.Date:
                    if( !String.IsNullOrEmpty( searchFilter.Value1.Trim() ) )
                    {
                        command += String.Format( " {0} >= @{1} ", sqlField, searchFilter.FieldName );

                        // Dates are parsed with the US culture, and the lower bound is moved to
                        // the start of its day. The upper bound below goes to the end of its day,
                        // so the range covers both whole days.
                        tempDateTime = Convert.ToDateTime( searchFilter.Value1.Trim(), Culture.USCultureInfo );
                        dbParametersToAppend.Add( DataAccess.CreateParameterDateTime( DateTimeUtilities.StartTimeOfDay( tempDateTime ) ) );

                        firstValConverted = true;
                    }

                    if( !String.IsNullOrEmpty( searchFilter.Value2.Trim() ) )
                    {
                        if( firstValConverted )
                            command += "AND ";

                        command += String.Format( " {0} <= @{1} ", sqlField, searchFilter.FieldName + "1" );

                        tempDateTime = Convert.ToDateTime( searchFilter.Value2.Trim(), Culture.USCultureInfo );
                        dbParametersToAppend.Add( DataAccess.CreateParameterDateTime( DateTimeUtilities.EndTimeOfDay( tempDateTime ) ) );

                    }
                    break;
                default:
                    break;
            }
            return command;
        }

        private string CreateExtraFilter( string extraFilter )
        {
            if( !string.IsNullOrEmpty( extraFilter ) )
                return " AND " + extraFilter + " ";

            return string.Empty;
        }

        /// <summary>
        /// Escapes brackets for LIKE by putting each one in a one-character class. "a[b]c" splits
        /// into "a" and "b]c", the ] becomes "[]]", and joining with "[[]" gives "a[[]b[]]c".
        /// </summary>
        private string ReplaceSpecialCharecter( string str )
        {
            string[] bracketGroups = str.Split( '[' );
            for( int i = 0; i < bracketGroups.Length; ++i )
            {
                bracketGroups[i] = bracketGroups[i].Replace( "]", "[]]" );
            }

            return String.Join( "[[]", bracketGroups );
        }

        private string RevertField( string fieldName )
        {
            string[] tmp = fieldName.Split( '.' );
            return tmp[tmp.Length - 1];
        }

        public string CreateCommandWithAnd( SearchFilter searchFilter, string sqlField, ArrayList dbParametersToAppend )
        {
            string command = CreateCommandNoPrefix( searchFilter, sqlField, dbParametersToAppend );

            if( !string.IsNullOrEmpty( command ) )
                return " AND " + command;

            return string.Empty;
        }

        public string CreateCommandWithWhere( SearchFilter SearchFilter, string sqlField, ArrayList dbParametersToAppend )
        {
            return CreateCommandWithWhere( SearchFilter, sqlField, string.Empty, dbParametersToAppend );
        }

        public string CreateCommandWithWhere( SearchFilter searchFilter, string sqlField, string extrafilter, ArrayList dbParametersToAppend )
        {
            string command = CreateCommandNoPrefix( searchFilter, sqlField, dbParametersToAppend );
            if( !string.IsNullOrEmpty( command ) )
                return " WHERE " + command + CreateExtraFilter( extrafilter );

            // WHERE 1 = 1 keeps the statement valid when no condition was built, so the extra
            // filter's leading AND still follows something.
            return " WHERE 1 = 1 " + CreateExtraFilter( extrafilter );
        }
    }
}
