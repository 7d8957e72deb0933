// Part of the SQL Server stand-in (see SqlServerStandInFactory): rewrites the forms of SQL
// Server's SQL that MariaDB lacks, outside quoted strings; everything else passes unchanged.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlRewriter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        private static readonly Regex Literal = new Regex( "'(?:[^']|'')*'?", Options );

        private static readonly string[][] Replacements =
        {
            new[] { @"\bSET\s+IDENTITY_INSERT\s+[\w\[\]\.]+\s+(?:ON|OFF)\s*;?", "" },
            new[] { @"\bDBCC\s+CHECKIDENT\s*\([^)]*\)\s*;?", "" },
            new[] { @"\[dbo\]\.|\bdbo\.", "" },
            new[] { @"\bGETDATE\s*\(\s*\)", "NOW()" },
            new[] { @"\bORDER\s+BY\s+NEWID\s*\(\s*\)", "ORDER BY RAND()" },
            new[] { @"\bNEWID\s*\(\s*\)", "UUID()" },
            new[] { @"\bDATEDIFF\s*\(\s*day\s*,\s*([^,()]+?)\s*,\s*([^,()]+?(?:\(\))?)\s*\)", "DATEDIFF($2, $1)" },
            new[] { @"([^;\s])(\s*)(SELECT\s+@@Identity)", "$1;$2$3" },
            new[] { @"(\bSELECT\s+(?:DISTINCT\s+)?(?:TOP\s*\(?\s*[\w@]+\s*\)?\s+)?)(\w+)\s*=\s*(\w+\s*\(\s*\))", "$1$3 AS $2" },
            new[] { @"\bDATEPART\s*\(\s*(?:hour|hh)\s*,", "HOUR(" },
            new[] { @"\bDATENAME\s*\(\s*(?:month|mm|m)\s*,", "MONTHNAME(" },
        };

        // A '+' beside a quoted string joins strings, as || does in MariaDB's MSSQL mode.
        private static readonly Regex PlusBeforeString = new Regex( @"\+(\s*)$", Options );
        private static readonly Regex PlusAfterString = new Regex( @"^(\s*)\+", Options );

        private static readonly Regex TrailingStar = new Regex( @",\s*\*\s+FROM\b", Options );
        private static readonly Regex SelectKeyword = new Regex( @"\bSELECT\s+(?:DISTINCT\s+)?$", Options );

        private static readonly Regex Top = new Regex(
            @"\bSELECT\s+(?:DISTINCT\s+)?(?<top>TOP\s*(?:\(\s*(?<n>\d+|@\w+)\s*\)|(?<n>\d+|@\w+)))", Options );

        public static string Rewrite( string sql )
        {
            if ( string.IsNullOrEmpty( sql ) )
                return sql;

            StringBuilder builder = new StringBuilder( sql.Length );
            int last = 0;
            foreach ( Match literal in Literal.Matches( sql ) )
            {
                builder.Append( JoinStrings( RewriteCode( sql.Substring( last, literal.Index - last ) ), last > 0, true ) );
                builder.Append( literal.Value );
                last = literal.Index + literal.Length;
            }
            builder.Append( JoinStrings( RewriteCode( sql.Substring( last ) ), last > 0, false ) );

            return MoveStarFirst( RewriteTop( builder.ToString() ) );
        }

        private static string RewriteCode( string code )
        {
            foreach ( string[] replacement in Replacements )
                code = Regex.Replace( code, replacement[ 0 ], replacement[ 1 ], Options );
            return code;
        }

        /// <summary>
        /// FirstName + ' ' + LastName becomes FirstName || ' ' || LastName; code is the text
        /// between quoted strings, with one before it and/or after it.
        /// </summary>
        private static string JoinStrings( string code, bool stringBefore, bool stringAfter )
        {
            if ( stringBefore )
                code = PlusAfterString.Replace( code, "$1||" );
            if ( stringAfter )
                code = PlusBeforeString.Replace( code, "||$1" );
            return code;
        }

        /// <summary>
        /// The text with every quoted string blanked out, so that positions stay the same.
        /// </summary>
        private static string Mask( string sql )
        {
            return Literal.Replace( sql, m => new string( ' ', m.Length ) );
        }

        /// <summary>
        /// "SELECT a, b, * FROM" becomes "SELECT *, a, b FROM": MariaDB takes a bare * only first.
        /// </summary>
        private static string MoveStarFirst( string sql )
        {
            Match star;
            int from = 0;
            while ( ( star = TrailingStar.Match( Mask( sql ), from ) ).Success )
            {
                string masked = Mask( sql );
                int depth = 0;
                int start = -1;
                for ( int i = star.Index - 1; i >= 0 && start < 0; i-- )
                {
                    if ( masked[ i ] == ')' )
                        depth++;
                    else if ( masked[ i ] == '(' )
                        depth--;
                    else if ( depth == 0 && SelectKeyword.IsMatch( masked.Substring( 0, i + 1 ) ) )
                        start = i + 1;
                    if ( depth < 0 )
                        break;
                }
                from = star.Index + star.Length;
                if ( start < 0 )
                    continue;
                string items = sql.Substring( start, star.Index - start );
                sql = sql.Substring( 0, start ) + "*, " + items + " FROM" + sql.Substring( star.Index + star.Length );
            }
            return sql;
        }

        /// <summary>
        /// SELECT TOP n ... becomes SELECT ... LIMIT n, the LIMIT closing the same select: at the
        /// end of its statement or of the parentheses around it.
        /// </summary>
        private static string RewriteTop( string sql )
        {
            Match match;
            while ( ( match = Top.Match( Mask( sql ) ) ).Success )
            {
                Group top = match.Groups[ "top" ];
                string masked = Mask( sql );
                int depth = 0;
                int end = match.Index + match.Length;
                for ( ; end < masked.Length; end++ )
                {
                    char c = masked[ end ];
                    if ( c == '(' )
                        depth++;
                    else if ( c == ')' && depth-- == 0 )
                        break;
                    else if ( c == ';' && depth == 0 )
                        break;
                }
                sql = sql.Substring( 0, end ) + " LIMIT " + match.Groups[ "n" ].Value + " " + sql.Substring( end );
                sql = sql.Remove( top.Index, top.Length );
            }
            return sql;
        }
    }
}
