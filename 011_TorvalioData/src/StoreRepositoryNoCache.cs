/*
 * Reads and writes the Store table through the static DataAccess helper, mapping each row to a
 * Store with StoreID, StoreName, UrlName and IsEnabled. Save chooses between INSERT and UPDATE by
 * whether StoreID is "0". Delete also removes the store's entries through CustomerStoreAccess.
 * SearchStore builds its WHERE text and parameters from a SearchFilter, counts all matching rows
 * and then copies only the requested index range into the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;
using Torvalio.Data.Implementation;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class StoreRepositoryNoCache : IStoreRepository
    {

        #region Private

        private const string AllStoreFields = @"StoreID, StoreName, UrlName, IsEnabled ";

        private Store Create( Store store )
        {
            // SELECT @@Identity returns the new row's identity, which ExecuteScalar hands back as
            // a string and which becomes the store's StoreID.
            string commandText = "INSERT INTO Store ( StoreName, UrlName, IsEnabled ) " +
                    "VALUES ( @StoreName, @UrlName, @IsEnabled ); " +
                    "SELECT @@Identity; ";

            string returnvalue;


            DbParameter[] parameters = new DbParameter[] { 
                DataAccess.CreateParameterString( store.StoreName ) , 
                DataAccess.CreateParameterString( store.UrlName ), 
                DataAccess.CreateParameterBool( store.IsEnabled ) };

            returnvalue = DataAccess.ExecuteScalar( commandText, parameters );
            store.StoreID = returnvalue;

            return store;
        }

        private Store Update( Store store )
        {
            string commandText = "UPDATE Store SET " +
                "StoreName = @StoreName, UrlName=@UrlName, IsEnabled=@IsEnabled " +
                "WHERE StoreID = @StoreID; ";

            // Values are listed in placeholder order, with StoreID last for the WHERE clause.
            DbParameter[] parameters = new DbParameter[] { 
                DataAccess.CreateParameterString( store.StoreName ) , 
                DataAccess.CreateParameterString( store.UrlName ) ,
                DataAccess.CreateParameterBool( store.IsEnabled ),
                DataAccess.CreateParameterString( store.StoreID ) };
            DataAccess.ExecuteNonQuery( commandText, parameters );
            return store;
        }

        private Store CreateOneFromRow( DataRow row )
        {
            Store store = new Store();

            store.StoreID = row["StoreID"].ToString();
            store.StoreName = row["StoreName"].ToString();
            store.UrlName = row["UrlName"].ToString();
            store.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );

            return store;
        }

        /// <summary>
        /// Applies the same pattern check as the state repository: only comma-separated names of
        /// word characters, dots and brackets, each with an optional ASC or DESC, become an ORDER
        /// BY clause; anything else gives an empty string. No trailing space is added, so callers
        /// append the terminating text.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";

            if (!Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w\.\[\]]+(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase ))
                return "";

            return "ORDER BY " + sortBy;
        }

        private IList<Store> ConvertTableToList( DataTable table )
        {
            // Passes Rows.Count as the end index; the inclusive loop below then stops on the
            // row-count check, so every row is copied.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        private IList<Store> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<Store> storeList = new List<Store>();

            // Both bounds are inclusive, and an index past the last row ends the loop. For
            // example, startIndex 10 and endIndex 19 give ten stores from 25 rows, but only rows
            // 10 to 14 from 15 rows.
            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i >= table.Rows.Count)
                    break;

                storeList.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return storeList;
        }

         private CustomerStoreAccess _customerStoreAccess = new CustomerStoreAccess();

         #endregion

         #region Public

         public Store Save( Store store )
         {
             Store returnValue;
             // "0" marks a store not yet in the database; any other id is updated in place.
             if (store.StoreID == "0")
                 returnValue = Create( store );
             else
                 returnValue = Update( store );

             return returnValue;
         }

         public void Delete( string storeID )
         {
             string commandText = @"DELETE FROM Store WHERE StoreID = @StoreID ;";
             DbParameter[] parameters = new DbParameter[] { DataAccess.CreateParameterString( storeID ) };

             DataAccess.ExecuteNonQuery( commandText, parameters );

             // Runs after the Store row is deleted, passing the same id.
             _customerStoreAccess.DeleteByStoreID( storeID );
         }

         public Store GetOne( string storeID )
         {
             string commandText = "SELECT StoreID, StoreName, UrlName, IsEnabled FROM Store " +
                "WHERE StoreID = @StoreID; ";

             DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.CreateParameterString( storeID ) );

             if (table.Rows.Count > 0)
                 return CreateOneFromRow( table.Rows[0] );

             // No matching row returns Store.Null rather than null.
             return Store.Null;
         }

         public IList<TableSchemaItem> GetTableSchema()
         {
             // The condition 0 = 1 matches no rows, so only the column layout comes back, and that
             // layout is converted into schema items.
             string commandText = "SELECT StoreID, StoreName, UrlName, IsEnabled FROM Store WHERE 0 = 1; ";
             DataTable table = DataAccess.ExecuteSelect( commandText );

             IList<TableSchemaItem> schema = RepositoryUtilities.ConvertTableToSchemaItemList( table );

             return schema;
         }
     
         public IList<Store> SearchStore( string sortBy, SearchFilter searchFilter,
          int startIndex, int endIndex, out int howManyItems )
         {
             ArrayList parameterList = new ArrayList();

             SearchFilterHelperNew helper = new SearchFilterHelperNew();

             // The helper fills parameterList with the values its WHERE text refers to, and that
             // list is then converted to DbParameters for the same command.
             String whereText = helper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, parameterList );

             String commandText = @"SELECT StoreID, StoreName, UrlName, IsEnabled FROM Store " +
                 whereText + CreateSortByText( sortBy ) + "; ";

             DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

             // The count is taken before paging, so it reports every match, not just the rows
             // returned for the requested range.
             howManyItems = table.Rows.Count;
             DataColumn[] keyColumn = new DataColumn[1];
             keyColumn[0] = table.Columns["StoreID"];
             table.PrimaryKey = keyColumn;

             return ConvertTableToList( table, startIndex, endIndex );
         }

         public string GetStoreIDByUrlName( string urlName )
         {
             string commandText = @"SELECT * FROM Store WHERE UrlName = @UrlName; ";

             DataTable table =
                 DataAccess.ExecuteSelect( commandText,
                 DataAccess.CreateParameterString( urlName ) );

             // No match yields "0", the same value Save treats as an unsaved store.
             if (table.Rows.Count == 0)
                 return "0";

             return table.Rows[0]["StoreID"].ToString();
         }

         public string GetStoreIDByStoreName( string storeName )
         {
             string commandText = @"SELECT * FROM Store WHERE StoreName = @StoreName; ";

             DataTable table =
                 DataAccess.ExecuteSelect( commandText,
                 DataAccess.CreateParameterString( storeName ) );

             if (table.Rows.Count == 0)
                 return "0";

             return table.Rows[0]["StoreID"].ToString();
         }

         public IList<Store> GetAll( string sortBy )
         {
             string commandText = "SELECT StoreID, StoreName, UrlName, IsEnabled " +
                "FROM Store " + CreateSortByText( sortBy ) + "; ";

             DataTable table = DataAccess.ExecuteSelect( commandText );

             return ConvertTableToList( table );
         }

         #endregion
    }
}
