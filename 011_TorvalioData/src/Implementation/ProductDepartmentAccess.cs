/*
 * Keeps the set of departments linked to a product in ProductDepartment, with one row per product
 * and department pair. SaveAll replaces the whole set by deleting all of the product's rows and
 * then inserting one row per department ID. Unlike category saving, no column value is carried
 * over from the old rows. GetByProductID reads the IDs back as strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using DataAccess = Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    class ProductDepartmentAccess
    {
        /// <summary>
        /// Returns DepartmentID as text for each row, in query order; an empty table gives an empty
        /// list.
        /// </summary>
        private IList<string> ConvertToDepartmentIDs( DataTable table )
        {
            IList<string> DepartmentIDs = new List<string>();

            foreach ( DataRow row in table.Rows )
            {
                DepartmentIDs.Add( row["DepartmentID"].ToString() );
            }

            return DepartmentIDs;
        }

        /// <summary>
        /// Delete must run before Create, or inserting an ID the product already has would add a
        /// second row for it. An empty list leaves the product with no departments.
        /// </summary>
        public void SaveAll( string productID, IList<string> DepartmentIDs )
        {
            DeleteByProductID( productID );
            Create( productID, DepartmentIDs );
        }


        /// <summary>
        /// Each ID in the list is inserted as given, so a list holding the same ID twice tries to
        /// insert it twice.
        /// </summary>
        public void Create( string productID, IList<string> DepartmentIDs )
        {
            foreach ( string DepartmentID in DepartmentIDs )
            {
                const string insertText =
                    "INSERT INTO ProductDepartment (ProductID, DepartmentID) " +
                    "VALUES (@ProductID, @DepartmentID); ";

                int ret = DataAccess.DataAccess.ExecuteNonQuery( insertText,
                     DataAccess.DataAccess.CreateParameterString( productID ),
                     DataAccess.DataAccess.CreateParameterString( DepartmentID ) );

                // Anything but one affected row is logged and thrown, and rows inserted earlier in
                // the loop stay.
                if ( ret != 1 )
                {
                    ApplicationException e = new ApplicationException(
                        "Failed creating product. Inserting into ProductDepartment returns " + ret.ToString() );
                    DataAccessHelper.LogError( e );
                    throw e;
                }
            }
        }

        public void DeleteByProductID( string productID )
        {
            const string deleteText =
                "DELETE FROM ProductDepartment WHERE ProductID = @ProductID; ";

            DataAccess.DataAccess.ExecuteNonQuery( deleteText,
                DataAccess.DataAccess.CreateParameterString( productID ) );
        }

        /// <summary>
        /// No ORDER BY, so the order of the IDs is whatever the database returns.
        /// </summary>
        public IList<string> GetByProductID( string productID )
        {
            const string selectText =
                "SELECT DepartmentID FROM ProductDepartment WHERE ProductID = @ProductID; ";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            return ConvertToDepartmentIDs( result );
        }
    }
}
