/*
 * Serves tax classes and their rules straight from the database with no caching. Rule operations
 * are handed to TaxClassRuleAccess, and tax class reads either run SQL here or go through
 * TaxClassAccess. Save and Delete each write the class row and its rule list inside one
 * DataTransactionScope and call Complete only after both writes, so an exception from either skips
 * it. Paging for class searches happens in memory after the full result is loaded.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Tax;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class TaxClassRepositoryNoCache : ITaxClassRepository
    {
        #region Private
        private const string AllTaxClassFields = "TaxClassID, TaxClassName ";


        TaxClassRuleAccess _taxClassRuleAccess = new TaxClassRuleAccess();
        TaxClassAccess _taxClassAccess = new TaxClassAccess();

        /// <summary>
        /// Does not load rules, so GetOne, GetAll and the searches return classes without reading
        /// the TaxClassRule table.
        /// </summary>
        private TaxClass CreateOneTaxClassFromRow( DataRow row )
        {
            TaxClass newTaxClass = new TaxClass();
            newTaxClass.TaxClassID = row["TaxClassID"].ToString();
            newTaxClass.TaxClassName = row["TaxClassName"].ToString();

            return newTaxClass;
        }

        /// <summary>
        /// Passing Rows.Count as the end keeps every row.
        /// </summary>
        private IList<TaxClass> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Uses the same inclusive, clipped range as the rule converter: startIndex 0 and endIndex
        /// 9 give at most ten classes.
        /// </summary>
        private IList<TaxClass> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<TaxClass> taxClasss = new List<TaxClass>();

            for ( int i = startIndex; (i <= endIndex && i < table.Rows.Count); i++ )
                taxClasss.Add( CreateOneTaxClassFromRow( table.Rows[i] ) );

            return taxClasss;
        }

        /// <summary>
        /// After the character check, the sort text is returned unchanged so it can be concatenated
        /// directly. Null and empty text come back as they were.
        /// </summary>
        private static string ValidateSortBy( string sortBy )
        {
            if ( !String.IsNullOrEmpty( sortBy ) )
            {
                foreach ( char c in sortBy )
                {
                    if ( !Char.IsLetterOrDigit( c ) && c != '_' && c != ' ' && c != ',' && c != '.' && c != '[' && c != ']' )
                        throw new ArgumentException( "Invalid sort expression.", "sortBy" );
                }
            }
            return sortBy;
        }


        public IList<TaxClassRule> GetTaxClassRulesByTaxClassID( string taxClassID )
        {
            return _taxClassRuleAccess.GetByTaxClassID( taxClassID );
        }

        public TaxClassRule GetOneTaxClassRule( string taxClassRuleID )
        {
            return _taxClassRuleAccess.GetOne( taxClassRuleID );
        }

        public IList<TaxClassRule> GetAllTaxClassRules( string sortBy )
        {
            return _taxClassRuleAccess.GetAll( sortBy );
        }

        public IList<TaxClassRule> SearchTaxClassRules( string taxClassID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            return _taxClassRuleAccess.SearchTaxClassRules( taxClassID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
        }

        public IList<TableSchemaItem> GetTaxClassRuleTableSchemas()
        {
            return _taxClassRuleAccess.GetTableSchemas();
        }

        public TaxClass Save( TaxClass taxClassGroup )
        {
            TaxClass result;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // An ID that converts to 0 marks a new class to insert, and any other value is
                // updated. The rules are then saved under taxClassGroup.TaxClassID as it reads
                // after that step.
                if ( ConvertUtilities.ToInt32( taxClassGroup.TaxClassID ) == 0 )
                    result = _taxClassAccess.Create( taxClassGroup );
                else
                    result = _taxClassAccess.Update( taxClassGroup );


                _taxClassRuleAccess.SaveAll( taxClassGroup.TaxClassID, taxClassGroup.TaxClassRule );

                scope.Complete();
            }

            return result;
        }

        public TaxClass GetOne( string taxClassID )
        {
            string cmdText = @"SELECT TaxClassID, TaxClassName FROM TaxClass WHERE TaxClassID = @TaxClassID; ";

            DbParameter[] parameters = new DbParameter[1];

            parameters[0] = DataAccess.CreateParameterString( taxClassID );

            DataTable table = DataAccess.ExecuteSelect( cmdText, parameters );

            if ( table.Rows.Count > 0 )
                return CreateOneTaxClassFromRow( table.Rows[0] );
            else
                return TaxClass.Null;
        }

        /// <summary>
        /// Loads the class first and empties its rule list, so SaveAll receives an empty list.
        /// Inside the scope the class row is deleted before that rule save.
        /// </summary>
        public void Delete( string taxClassID )
        {
            TaxClass taxClassGroup = GetOne( taxClassID );

            taxClassGroup.TaxClassRule.Clear();

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                _taxClassAccess.Delete( taxClassID );

                _taxClassRuleAccess.SaveAll( taxClassGroup.TaxClassID, taxClassGroup.TaxClassRule );

                scope.Complete();
            }
        }

        public IList<TaxClass> GetAll( string sortBy )
        {
            // If sortBy is null or empty, no ORDER BY is added.
            string commandText = @"SELECT TaxClassID, TaxClassName FROM TaxClass";
            // Non-empty sort text is checked and appended as it is. An ArgumentException escapes
            // before the query runs.
            if ( !String.IsNullOrEmpty( sortBy ) )
                commandText += " ORDER BY " + ValidateSortBy( sortBy );

            DataTable table = DataAccess.ExecuteSelect( commandText );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// howManyItems comes from TaxClassAccess for the whole result, and only the slice from
        /// startIndex to endIndex is mapped.
        /// </summary>
        public IList<TaxClass> SearchTaxClasses( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            DataTable table = _taxClassAccess.SearchTaxClasses( sortBy, searchFilter, out howManyItems );

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            return _taxClassAccess.GetTableSchemas();
        }
        #endregion
    }
}
