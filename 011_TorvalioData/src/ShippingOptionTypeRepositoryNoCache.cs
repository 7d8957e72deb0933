/*
 * Reads shipping option types straight from the ShippingOptionType table with parameterized SQL
 * and no caching. GetOne selects a single row by ID and maps it through CreateOneFromRow, while
 * GetIDByName reads one ID scalar by type name. ShippingOptionTypeRepository wraps this class and
 * caches what it returns.
 */
using System;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;
using System.Collections.Generic;

namespace Torvalio.Data
{
    public class ShippingOptionTypeRepositoryNoCache : IShippingOptionTypeRepository
    {

        #region DataTable And List

        /// <summary>
        /// Lists the same seven columns that GetOne writes out inline and that CreateOneFromRow
        /// reads by name.
        /// </summary>
        private const string AllShippingOptionTypeFields =
            " ShippingOptionTypeID, TypeName, DisplayName, IsRealTime, RealTimeGatewayClassName, ProviderClassName, AdminMainControl ";

        private ShippingOptionType CreateOneFromRow( DataRow row )
        {
            ShippingOptionType shippingOptionType = new ShippingOptionType();
            // Text columns go through ToString, so a database NULL becomes an empty string rather
            // than null; only IsRealTime is converted, through ConvertUtilities.ToBoolean.
            shippingOptionType.ShippingOptionTypeID = row["ShippingOptionTypeID"].ToString();
            shippingOptionType.TypeName = row["TypeName"].ToString();
            shippingOptionType.DisplayName = row["DisplayName"].ToString();
            shippingOptionType.IsRealTime = ConvertUtilities.ToBoolean( row["IsRealTime"] );
            shippingOptionType.RealTimeGatewayClassName = row["RealTimeGatewayClassName"].ToString();
            shippingOptionType.ProviderClassName = row["ProviderClassName"].ToString();
            shippingOptionType.AdminMainControl = row["AdminMainControl"].ToString();

            return shippingOptionType;
        }
        #endregion
        #region Public

        public ShippingOptionType GetOne( string ShippingOptionTypeID )
        {
            string commandText =
                "SELECT " +
                " ShippingOptionTypeID, TypeName, DisplayName, IsRealTime, RealTimeGatewayClassName, ProviderClassName, AdminMainControl " +
                "FROM ShippingOptionType " +
                "WHERE ShippingOptionTypeID = @ShippingOptionTypeID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( ShippingOptionTypeID ) );

            // Only the first row is mapped; when no row matches, ShippingOptionType.Null is
            // returned instead of a mapped object.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return ShippingOptionType.Null;
            
        }

        public string GetIDByName( string typeName )
        {
            string commandText =
                "SELECT ShippingOptionTypeID " +
                "FROM ShippingOptionType " +
                "WHERE TypeName = @TypeName; ";
            
            String result = DataAccess.ExecuteScalar( commandText,
                DataAccess.CreateParameterString( typeName ) );

            // The scalar is normalised through an integer conversion, so a result of "7" comes
            // back as "7" and the caller receives the text form of the converted number rather
            // than the raw scalar.
            return ConvertUtilities.ToInt32( result ).ToString();
        }

        #endregion
    }
}
