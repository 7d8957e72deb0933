/*
 * Keeps PaymentOptionStore rows, each pairing a Name with a StoreID and an IsEnabled flag. It can
 * insert a row, delete rows by store or by name, and list all rows or the rows of one name. Both
 * list methods build items through CreateOneFromRow and return null, not an empty list, when no
 * row matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Data;
using Torvalio.Base.Data;
using Torvalio.Domain;
using Torvalio.Domain.Payments;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;

namespace Torvalio.Data.Implementation
{
    class PaymentOptionStoreAccess
    {

        /// <summary>
        /// Names the same three columns, in the same order, that the inserts and selects here use.
        /// </summary>
        private const string AllPaymentOptionStoreFields = " Name, StoreID, IsEnabled ";


        private PaymentOptionStore CreateOneFromRow( DataRow row )
        {
            PaymentOptionStore PoStore = new PaymentOptionStore();

            PoStore.Name = row[ "Name" ].ToString();
            PoStore.StoreID = row[ "StoreID" ].ToString();
            // IsEnabled arrives as a column object and is turned into a bool by
            // ConvertUtilities.ToBoolean.
            PoStore.IsEnabled = ConvertUtilities.ToBoolean( row[ "IsEnabled" ] );

            return PoStore;
        }

        /// <summary>
        /// Inserts the row and returns the object it was given; the affected-row count is ignored.
        /// </summary>
        public PaymentOptionStore Create( PaymentOptionStore poStore )
        {
            String sql = @"INSERT INTO PaymentOptionStore  ( Name, StoreID, IsEnabled ) VALUES (@Name,@StoreID, @IsEnabled);";

            DbParameter[] dbParams = new DbParameter[ 3 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( poStore.Name );
            dbParams[ 1 ] = DataAccess.CreateParameterString( poStore.StoreID );
            dbParams[ 2 ] = DataAccess.CreateParameterBool( poStore.IsEnabled );


            DataAccess.ExecuteNonQuery( sql, dbParams );

            return poStore;
        }

        /// <summary>
        /// Deletes every row for the store, whichever Name each carries; DeleteByName does the
        /// reverse, removing one name across all stores.
        /// </summary>
        public void Delete( String storeID )
        {
            String sql = @"DELETE FROM PaymentOptionStore WHERE StoreID = @StoreID ;";

            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( storeID );

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        public void DeleteByName( String name )
        {
            String sql = @"DELETE FROM PaymentOptionStore WHERE Name = @name ;";

            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( name );

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        /// <summary>
        /// An empty table yields null rather than an empty list, so callers must check for null
        /// before iterating.
        /// </summary>
        public IList<PaymentOptionStore> GetAll()
        {
            string sql = @"SELECT  Name, StoreID, IsEnabled FROM PaymentOptionStore ;";

            DataTable table = DataAccess.ExecuteSelect( sql );
            if( table.Rows.Count > 0 )
            {
                List<PaymentOptionStore> PoStsore = new List<PaymentOptionStore>();
                foreach( DataRow row in table.Rows )
                {
                    PoStsore.Add( CreateOneFromRow( row ) );
                }

                return PoStsore;
            }
            else
                return null;
        }

        /// <summary>
        /// Lists every store row for this name, in the database's row order; as with GetAll, no
        /// match returns null.
        /// </summary>
        public IList<PaymentOptionStore> GetAllByName( String name )
        {
            string sql = @"SELECT  Name, StoreID, IsEnabled FROM PaymentOptionStore WHERE Name = @Name ;";

            DataTable table;

            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( name );

            table = DataAccess.ExecuteSelect( sql, dbParams );
            if( table.Rows.Count > 0 )
            {
                List<PaymentOptionStore> PoStore = new List<PaymentOptionStore>();
                foreach( DataRow row in table.Rows )
                {
                    PoStore.Add( CreateOneFromRow( row ) );
                }
                return PoStore;
            }
            else
                return null;
        }
     }
}
