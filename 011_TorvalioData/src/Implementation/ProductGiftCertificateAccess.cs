/*
 * Stores the gift-certificate part of a product in ProductGiftCertificate: amount, expiry rule,
 * fixed date, day count and an electronic flag, one row per ProductID. Create receives a general
 * Product, casts it to GiftCertificateProduct, and converts the expiry rule to a text code through
 * ConvertExpireTypeToString. Update takes a GiftCertificateProduct directly and writes the expiry
 * rule with the enum's own ToString. GetDetails returns the first matching row as a Hashtable, or
 * null when there is none. None of the writes checks the affected row count.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using DataAccess = Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    class ProductGiftCertificateAccess
    {
        /// <summary>
        /// Text codes written to the ExpireType column by Create. Only the code for None differs
        /// from its enum member name.
        /// </summary>
        private const string ExpireTypeNoneString = "No";
        private const string ExpireTypeFixedDateString = "FixedDate";
        private const string ExpireTypeRollingDateString = "RollingDate";

        /// <summary>
        /// The same six columns that GetDetails lists inline.
        /// </summary>
        private const string AllProductGiftCertificateFields = "ProductID, GiftAmount, ExpireType, FixedExpireDate, NumberOfDays, IsElectronic ";

        /// <summary>
        /// Maps each of the three enum members to its text code. Any other value, such as an
        /// integer cast to the enum, reaches default and throws a DataException.
        /// </summary>
        private string ConvertExpireTypeToString( GiftCertificateProduct.ExpireTypeEnum expireType )
        {
            switch ( expireType )
            {
                case GiftCertificateProduct.ExpireTypeEnum.None:
                    return ExpireTypeNoneString;
                case GiftCertificateProduct.ExpireTypeEnum.FixedDate:
                    return ExpireTypeFixedDateString;
                case GiftCertificateProduct.ExpireTypeEnum.RollingDate:
                    return ExpireTypeRollingDateString;
                default:
                    throw new DataException( "Unknown Gift Certificate Expire Type Enum: " + expireType.ToString() );
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when product is not a GiftCertificateProduct.
        /// FixedExpireDate and NumberOfDays are written whatever the expire type is, and the
        /// returned object is the same instance that was passed in.
        /// </summary>
        public Product Create( Product product )
        {
            GiftCertificateProduct gcert = ( GiftCertificateProduct )product;

            const string insertText =
                "INSERT INTO ProductGiftCertificate " +
                " (ProductID, GiftAmount, " +
                "ExpireType, FixedExpireDate, NumberOfDays, IsElectronic ) " +
                "VALUES (@ProductID, @GiftAmount, @ExpireType, " +
                "@FixedExpireDate, @NumberOfDays, @IsElectronic);";

            DataAccess.DataAccess.ExecuteNonQuery( insertText,
                DataAccess.DataAccess.CreateParameterString( gcert.ProductID ),
                DataAccess.DataAccess.CreateParameterDecimal( gcert.GiftAmount ),
                DataAccess.DataAccess.CreateParameterString( ConvertExpireTypeToString( gcert.ExpireType ) ),
                DataAccess.DataAccess.CreateParameterDateTime( gcert.FixedExpireDate ),
                DataAccess.DataAccess.CreateParameterInt32( gcert.NumberOfDays ),
                DataAccess.DataAccess.CreateParameterBool( gcert.IsElectronic ) );

            return gcert;
        }

        /// <summary>
        /// Unlike Create, ExpireType is written as the enum member's name from ToString and not
        /// through ConvertExpireTypeToString. Parameters follow placeholder order, with ProductID
        /// last.
        /// </summary>
        public GiftCertificateProduct Update( GiftCertificateProduct product )
        {
            const string updateText =
                "UPDATE ProductGiftCertificate SET " +
                "GiftAmount = @GiftAmount, " +
                "ExpireType = @ExpireType, " +
                "FixedExpireDate = @FixedExpireDate, " +
                "NumberOfDays = @NumberOfDays, " +
                "IsElectronic = @IsElectronic " +
                "WHERE ProductID = @ProductID;";

            DataAccess.DataAccess.ExecuteNonQuery( updateText,
                DataAccess.DataAccess.CreateParameterDecimal( product.GiftAmount ),
                DataAccess.DataAccess.CreateParameterString( product.ExpireType.ToString() ),
                DataAccess.DataAccess.CreateParameterDateTime( product.FixedExpireDate ),
                DataAccess.DataAccess.CreateParameterInt32( product.NumberOfDays ),
                DataAccess.DataAccess.CreateParameterBool( product.IsElectronic ),
                DataAccess.DataAccess.CreateParameterString( product.ProductID ) );

            return product;
        }

        /// <summary>
        /// Removes the product's gift-certificate row; deleting a product with no such row simply
        /// affects nothing.
        /// </summary>
        public void DeleteByProductID( string productID )
        {
            const string deleteText =
                "DELETE FROM ProductGiftCertificate WHERE ProductID = @ProductID;";

            DataAccess.DataAccess.ExecuteNonQuery( deleteText,
                DataAccess.DataAccess.CreateParameterString( productID ) );
        }

        /// <summary>
        /// Only the first row is converted; a product without a gift-certificate row yields null.
        /// </summary>
        public Hashtable GetDetails( string productID )
        {
            const string selectText =
                "SELECT ProductID, GiftAmount, ExpireType, FixedExpireDate, NumberOfDays, IsElectronic " +
                "FROM ProductGiftCertificate " +
                "WHERE ProductID = @ProductID;";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            if ( result.Rows.Count > 0 )
                return DataAccessConverter.ConvertDataRowToHashtable( result.Rows[ 0 ] );
            else
                return null;
        }
    }
}
