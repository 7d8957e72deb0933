/*
 * Maps Coupon objects to rows of the Coupon table with parameterized SQL through the shared
 * DataAccess helper, with no caching layer. Writes go through CreateCoupon or UpdateCoupon, which
 * store the coupon row and then its CouponCustomer rows through _couponCustomerAccess. Reads turn
 * each DataRow into a Coupon with CreateOneFromRow, which parses the enum columns stored as text
 * and loads the coupon's customers with a separate query. SearchCoupon builds a WHERE clause from
 * a SearchFilter, adds discount-type or expiration-type conditions for certain fields, checks any
 * sort text, and then pages the full result in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Data.Implementation;

namespace Torvalio.Data
{
    public class CouponRepositoryNoCache : ICouponRepository
    {
        /// <summary>
        /// Used by the create, update, read and delete paths to handle the customer rows linked to
        /// each coupon by CouponID; one instance lives for the life of the repository.
        /// </summary>
        private CouponCustomerAccess _couponCustomerAccess = new CouponCustomerAccess();

        const string AllFields =
            " CouponID, DiscountType, DiscountAmount, " +
            "Percentage, ExpirationType, ExpirationDate, ExpirationQuantity, " +
            "CurrentQuantity, MerchantNotes, ProductFilter, " +
            "ProductIDs, CategoryIDs, CustomerFilter, " +
            "CustomerUserName, MinimumSubtotal, ProductCostType, " +
            "RepeatDiscount, MinimumQuantity, PromotionQuantity," + 
            " FreeShippingType ";
        
        /// <summary>
        /// Inserts one coupon row, then one CouponCustomer row for each entry in
        /// coupon.CouponCustomers, and returns the same object. Enum properties are stored as their
        /// names via ToString, and the Get converters below parse those names back on read.
        /// </summary>
        private Coupon CreateCoupon( Coupon coupon )
        {
            string sql =
                "INSERT INTO Coupon " +
                "(" +
                    "CouponID, DiscountType, DiscountAmount, " +
                    "Percentage, ExpirationType, ExpirationDate, ExpirationQuantity, " +
                    "CurrentQuantity, MerchantNotes, ProductFilter, " +
                    "ProductIDs, CategoryIDs, CustomerFilter, " +
                    "CustomerUserName, MinimumSubtotal, ProductCostType, " +
                    "RepeatDiscount, MinimumQuantity, PromotionQuantity," + 
                    "FreeShippingType " + 
                ")" +
                " VALUES (" +
                    "@CouponID, @DiscountType, @DiscountAmount, " +
                    "@Percentage, @ExpirationType, @ExpirationDate, @ExpirationQuantity, " +
                    "@CurrentQuantity, @MerchantNotes, @ProductFilter, " +
                    "@ProductIDs, @CategoryIDs, @CustomerFilter, " +
                    "@CustomerUserName, @MinimumSubtotal, @ProductCostType, " +
                    "@RepeatDiscount, @MinimumQuantity, @PromotionQuantity," +
                    "@FreeShippingType "+
                "); ";

            // Values follow the order of the placeholders in the INSERT; DiscountAmount goes
            // through the money helper while MinimumSubtotal uses the plain decimal helper.
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( coupon.CouponID ),
                DataAccess.CreateParameterString( coupon.DiscountType.ToString() ),
                DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( coupon.DiscountAmount )),
                DataAccess.CreateParameterDouble( Convert.ToDouble( coupon.Percentage )),
                DataAccess.CreateParameterString( coupon.ExpirationType.ToString() ),
                DataAccess.CreateParameterDateTime( coupon.ExpirationDate ),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.ExpirationQuantity )),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.CurrentQuantity )),
                DataAccess.CreateParameterString( coupon.MerchantNotes ),
                DataAccess.CreateParameterString( coupon.ProductFilter.ToString() ),
                DataAccess.CreateParameterString( coupon.ProductIDs ),
                DataAccess.CreateParameterString( coupon.CategoryIDs ),
                DataAccess.CreateParameterString( coupon.CustomerFilter.ToString() ),
                DataAccess.CreateParameterString( coupon.CustomerUserName ),
                DataAccess.CreateParameterDecimal( coupon.MinimumSubtotal ),
                DataAccess.CreateParameterString( coupon.ProductCostType.ToString() ),
                DataAccess.CreateParameterBool( coupon.RepeatDiscount ),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.MinimumQuantity )),
                DataAccess.CreateParameterInt32(Convert.ToInt32( coupon.PromotionQuantity )),
                DataAccess.CreateParameterString( coupon.FreeShippingType.ToString() )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );

            // The coupon row is written before its customer rows, each of which already carries
            // its own CouponID.
            foreach( CouponCustomer item in coupon.CouponCustomers )
                _couponCustomerAccess.Create( item );

            return coupon;
        }

        /// <summary>
        /// Rewrites every column of the row currently keyed by coupon.CouponID, including changing
        /// the key itself to newCouponID; Update(coupon) passes the same ID for both, so the key
        /// stays as it was.
        /// </summary>
        private Coupon UpdateCoupon(
            Coupon coupon, string newCouponID )
        {
            string sql =
                "UPDATE Coupon" +
                " SET CouponID = @NewCouponID, DiscountType = @DiscountType, DiscountAmount = @DiscountAmount, " +
                "Percentage = @Percentage, ExpirationType = @ExpirationType, ExpirationDate = @ExpirationDate, ExpirationQuantity = @ExpirationQuantity, " +
                "CurrentQuantity = @CurrentQuantity, MerchantNotes = @MerchantNotes, ProductFilter = @ProductFilter, " +
                "ProductIDs = @ProductIDs, CategoryIDs = @CategoryIDs, CustomerFilter = @CustomerFilter, " +
                "CustomerUserName = @CustomerUserName, MinimumSubtotal = @MinimumSubtotal, ProductCostType = @ProductCostType, " +
                " RepeatDiscount = @RepeatDiscount, MinimumQuantity = @MinimumQuantity, PromotionQuantity = @PromotionQuantity, " +
                "FreeShippingType = @FreeShippingType" +
                " WHERE CouponID = @CouponID ;";

            // Same order as the SET placeholders, with the current coupon.CouponID last for the
            // WHERE clause; e.g. renaming "SAVE10" to "SAVE15" binds "SAVE15" first and "SAVE10"
            // last.
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( newCouponID ),
                DataAccess.CreateParameterString( coupon.DiscountType.ToString() ),
                DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( coupon.DiscountAmount )),
                DataAccess.CreateParameterDouble( Convert.ToDouble( coupon.Percentage )),
                DataAccess.CreateParameterString( coupon.ExpirationType.ToString() ),
                DataAccess.CreateParameterDateTime( coupon.ExpirationDate ),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.ExpirationQuantity )),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.CurrentQuantity )),
                DataAccess.CreateParameterString( coupon.MerchantNotes ),
                DataAccess.CreateParameterString( coupon.ProductFilter.ToString() ),
                DataAccess.CreateParameterString( coupon.ProductIDs ),
                DataAccess.CreateParameterString( coupon.CategoryIDs ),
                DataAccess.CreateParameterString( coupon.CustomerFilter.ToString() ),
                DataAccess.CreateParameterString( coupon.CustomerUserName ),
                DataAccess.CreateParameterDecimal( coupon.MinimumSubtotal ),
                DataAccess.CreateParameterString( coupon.ProductCostType.ToString() ),
                DataAccess.CreateParameterBool( coupon.RepeatDiscount ),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.MinimumQuantity )),
                DataAccess.CreateParameterInt32( Convert.ToInt32( coupon.PromotionQuantity )),
                DataAccess.CreateParameterString( coupon.FreeShippingType.ToString() ),
                DataAccess.CreateParameterString( coupon.CouponID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );

            // Customer rows are replaced, not compared: every row under the old ID is deleted,
            // then each item is re-created under the new ID. This has to run before
            // coupon.CouponID is reassigned below, or the delete would target the new ID and leave
            // the old rows behind.
            _couponCustomerAccess.DeleteByCouponID( coupon.CouponID );
            foreach( CouponCustomer item in coupon.CouponCustomers )
            {
                // Changes the caller's CouponCustomer objects in place so they point at the new
                // key.
                item.CouponID = newCouponID;
                _couponCustomerAccess.Create( item );
            }

            // The returned object takes the new ID only after the old one has served the WHERE
            // clause and the customer delete.
            coupon.CouponID = newCouponID;

            return coupon;
        }

        #region Conversion Method

        /// <summary>
        /// Each converter in this region turns a stored enum name back into its enum. Null or empty
        /// text yields a fixed default; any other text goes to Enum.Parse, which here is
        /// case-sensitive and throws ArgumentException for a name the enum does not define.
        /// </summary>
        private Coupon.FreeShippingTypeEnum GetFreeShippingType( string freeShippingType )
        {
            if( string.IsNullOrEmpty( freeShippingType ) )
                return Coupon.FreeShippingTypeEnum.MatchingItemsOnly;
            else
                return (Coupon.FreeShippingTypeEnum) Enum.Parse( typeof( Coupon.FreeShippingTypeEnum ), freeShippingType );
        }

        /// <summary>
        /// Empty text falls back to Price, the same value the search helper below pairs with the
        /// DiscountAmount field.
        /// </summary>
        private Coupon.DiscountTypeEnum GetDiscountType( string discountType )
        {
            if( string.IsNullOrEmpty( discountType ) )
                return Coupon.DiscountTypeEnum.Price;
            else
                return (Coupon.DiscountTypeEnum) Enum.Parse( typeof( Coupon.DiscountTypeEnum ), discountType );
        }

        private Coupon.ExpirationTypeEnum GetExpirationType( string expirationType )
        {
            if( string.IsNullOrEmpty( expirationType ) )
                return Coupon.ExpirationTypeEnum.Both;
            else
                return (Coupon.ExpirationTypeEnum) Enum.Parse( typeof( Coupon.ExpirationTypeEnum ), expirationType );
        }

        private Coupon.ProductFilterEnum GetProductFilter( string productFilter )
        {
            if( string.IsNullOrEmpty( productFilter ) )
                return Coupon.ProductFilterEnum.All;
            else
                return (Coupon.ProductFilterEnum) Enum.Parse( typeof( Coupon.ProductFilterEnum ), productFilter );
        }

        private Coupon.CustomerFilterEnum GetCustomerFilter( string customerFilter )
        {
            if( string.IsNullOrEmpty( customerFilter ) )
                return Coupon.CustomerFilterEnum.All;
            else
                return (Coupon.CustomerFilterEnum) Enum.Parse( typeof( Coupon.CustomerFilterEnum ), customerFilter );
        }

        /// <summary>
        /// Unlike the other converters this one never throws: only empty text or exactly
        /// "AnyProduct" map to AnyProduct, and every other value, including a misspelling, becomes
        /// CouponEligibleProducts.
        /// </summary>
        private Coupon.ProductCostTypeEnum GetProductCostType( string productCostType )
        {
            if( String.IsNullOrEmpty( productCostType ) || productCostType == Coupon.ProductCostTypeEnum.AnyProduct.ToString() )
                return Coupon.ProductCostTypeEnum.AnyProduct;
            else
                return Coupon.ProductCostTypeEnum.CouponEligibleProducts;
        }
        #endregion

        /// <summary>
        /// Builds a Coupon from a row that must contain all twenty coupon columns; indexing a
        /// missing column throws. Text columns are read with ToString, so a DBNull value becomes an
        /// empty string, which the enum converters map to their defaults.
        /// </summary>
        private Coupon CreateOneFromRow( DataRow row )
        {
            Coupon coupon = new Coupon();

            coupon.CouponID = row["CouponID"].ToString();
            coupon.DiscountType = this.GetDiscountType( row["DiscountType"].ToString() );
            coupon.DiscountAmount = ConvertUtilities.ToDecimal( row["DiscountAmount"] );
            coupon.Percentage = ConvertUtilities.ToDouble( row["Percentage"] );
            coupon.ExpirationType = this.GetExpirationType( row["ExpirationType"].ToString() );
            coupon.ExpirationDate = ConvertUtilities.ToDateTime( row["ExpirationDate"] );
            coupon.ExpirationQuantity = ConvertUtilities.ToInt32( row["ExpirationQuantity"] );
            coupon.CurrentQuantity = ConvertUtilities.ToInt32( row["CurrentQuantity"] );
            coupon.MerchantNotes = row["MerchantNotes"].ToString();
            coupon.ProductFilter = this.GetProductFilter( row["ProductFilter"].ToString() );
            coupon.ProductIDs = row["ProductIDs"].ToString();
            coupon.CategoryIDs = row["CategoryIDs"].ToString();
            coupon.CustomerFilter = this.GetCustomerFilter( row["CustomerFilter"].ToString() );
            coupon.CustomerUserName = row["CustomerUserName"].ToString();
            coupon.MinimumSubtotal = ConvertUtilities.ToDecimal( row["MinimumSubtotal"] );
            coupon.ProductCostType = this.GetProductCostType( row["ProductCostType"].ToString() );
            coupon.RepeatDiscount = ConvertUtilities.ToBoolean( row["RepeatDiscount"] );
            coupon.MinimumQuantity = ConvertUtilities.ToInt32( row["MinimumQuantity"] );
            coupon.PromotionQuantity = ConvertUtilities.ToInt32( row["PromotionQuantity"] );
            coupon.FreeShippingType = this.GetFreeShippingType( row["FreeShippingType"].ToString() );

            // Issues one extra query per coupon, so converting a page of N coupons costs N
            // customer lookups.
            IList<CouponCustomer> couponCustomers =
                _couponCustomerAccess.GetAllByCouponID( coupon.CouponID );

            // A null result becomes an empty list so CouponCustomers can always be iterated; a
            // non-null result is copied into a new List.
            if( couponCustomers != null )
                coupon.CouponCustomers = new List<CouponCustomer>( couponCustomers );
            else
                coupon.CouponCustomers = new List<CouponCustomer>();

            return coupon;
        }

        /// <summary>
        /// Returns an ORDER BY clause only when sortBy is a comma-separated list of names made of
        /// letters, digits, underscores, dots or square brackets, each optionally followed by ASC
        /// or DESC in any case. Blank or non-matching input returns an empty string, leaving the
        /// query unsorted. E.g. "CouponID desc, Percentage" gives "ORDER BY CouponID desc,
        /// Percentage ", while "CouponID;" gives "".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// A search on DiscountAmount is limited to Price coupons and one on Percentage to
        /// Percentage coupons, with the field name compared case-insensitively; other fields add
        /// nothing. The fragment begins with AND and is appended directly after the helper's WHERE
        /// clause.
        /// </summary>
        private string CreateAmountTypeWithAnd( string fieldName )
        {
            if( String.Compare( fieldName, "DiscountAmount", true ) == 0 )
                return "AND DiscountType = 'Price' ";
            else if( String.Compare( fieldName, "Percentage", true ) == 0 )
                return "AND DiscountType = 'Percentage' ";
            else
                return String.Empty;
        }
        /// <summary>
        /// Date and quantity searches also include coupons whose ExpirationType is Both, since
        /// those carry both limits.
        /// </summary>
        private string CreateExpirationTypeWithAnd( string fieldName )
        {
            if( String.Compare( fieldName, "ExpirationDate", true ) == 0 )
                return "AND ( ExpirationType = 'Date' OR ExpirationType = 'Both' ) ";
            else if( String.Compare( fieldName, "ExpirationQuantity", true ) == 0 )
                return "AND ( ExpirationType = 'Quantity' OR ExpirationType = 'Both' ) ";
            else
                return String.Empty;
        }

        /// <summary>
        /// Copies rows startIndex through endIndex inclusive and stops early at the end of the
        /// table; e.g. startIndex 10 and endIndex 19 on 15 rows gives rows 10 to 14, five coupons.
        /// An endIndex below startIndex yields an empty list.
        /// </summary>
        private IList<Coupon> ConvertTableToList(
            DataTable table, int startIndex, int endIndex )
        {
            IList<Coupon> list = new List<Coupon>();

            for( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        public Coupon Create( Coupon coupon )
        {
            return CreateCoupon( coupon );
        }

        public Coupon Update( Coupon coupon )
        {
            return UpdateCoupon( coupon, coupon.CouponID );
        }

        /// <summary>
        /// Saves the coupon's fields and changes its key to newCouponID in one step, moving its
        /// customer rows to the new key as well.
        /// </summary>
        public Coupon Update( Coupon coupon, string newCouponID )
        {
            return UpdateCoupon( coupon, newCouponID );
        }

        /// <summary>
        /// Returns the Coupon.Null object, not null, when no row matches; if several rows matched,
        /// only the first would be used.
        /// </summary>
        public Coupon GetOne( string couponID )
        {
            string sql =
                "SELECT " +
                    "CouponID, DiscountType, DiscountAmount, " +
                    "Percentage, ExpirationType, ExpirationDate, ExpirationQuantity, " +
                    "CurrentQuantity, MerchantNotes, ProductFilter, " +
                    "ProductIDs, CategoryIDs, CustomerFilter, " +
                    "CustomerUserName, MinimumSubtotal, ProductCostType, " +
                    "RepeatDiscount, MinimumQuantity, PromotionQuantity," +
                    "FreeShippingType " +
                "FROM Coupon " +
                     "WHERE CouponID = @CouponID; ";

            DataTable table;

            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( couponID )
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            if( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Coupon.Null;
        }

        /// <summary>
        /// Removes the coupon row first, then every customer row stored under the same ID.
        /// </summary>
        public void Delete( string couponID )
        {
            string sql = "DELETE FROM Coupon WHERE CouponID = @Coupon ;";

            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( couponID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
            _couponCustomerAccess.DeleteByCouponID( couponID );
        }

        /// <summary>
        /// Empties the Coupon table and then all coupon customer records.
        /// </summary>
        public void DeleteAll()
        {
            DataAccess.ExecuteNonQuery( "DELETE FROM Coupon;" );
            _couponCustomerAccess.DeleteAll();
        }

        /// <summary>
        /// Runs the whole filtered query and pages it in memory: howManyItems is the total match
        /// count before paging, while the returned list holds only rows startIndex to endIndex.
        /// </summary>
        public IList<Coupon> SearchCoupon(
            string sortBy, SearchFilter searchFilter, int startIndex,
            int endIndex, out int howManyItems )
        {
            // The helper fills this with the parameters its WHERE clause refers to; it is then
            // converted for ExecuteSelect.
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string sqlWhereClause = helper.CreateCommandWithWhere(
                searchFilter, searchFilter.FieldName,
                parameterList );

            string sql =
                "SELECT CouponID, DiscountType, DiscountAmount, " +
                    "Percentage, ExpirationType, " +
                    "ExpirationDate, ExpirationQuantity, " +
                    "CurrentQuantity, MerchantNotes, " +
                    "ProductFilter, ProductIDs, " +
                    "CategoryIDs, CustomerFilter, " +
                    "CustomerUserName, MinimumSubtotal, ProductCostType, " +
                    "RepeatDiscount, MinimumQuantity, PromotionQuantity," +
                    "FreeShippingType " +
                " FROM Coupon " +
                    sqlWhereClause +
                    CreateAmountTypeWithAnd( searchFilter.FieldName ) +
                    CreateExpirationTypeWithAnd( searchFilter.FieldName ) +
                    CreateSortByText( sortBy ) +
                    "; ";

            DataTable table = DataAccess.ExecuteSelect(
                sql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            howManyItems = table.Rows.Count;

            // Setting PrimaryKey makes the DataTable enforce unique, non-null CouponID values, so
            // the assignment throws if the result holds duplicate IDs.
            DataColumn[] primaryKeys = new DataColumn[1];
            primaryKeys[0] = table.Columns["CouponID"];
            table.PrimaryKey = primaryKeys;

            return ConvertTableToList( table, startIndex, endIndex );
        }

        /// <summary>
        /// The WHERE 0 = 1 condition returns no rows but still yields the column definitions, which
        /// become the schema items; only the columns listed in this SELECT appear.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            string sql =
                "SELECT " +
                    "CouponID, DiscountType, DiscountAmount, " +
                    "Percentage, ExpirationType, " +
                    "ExpirationDate, ExpirationQuantity, " +
                    "CurrentQuantity, MerchantNotes, " +
                    "ProductCostType, RepeatDiscount, " +
                    "MinimumQuantity, PromotionQuantity, " +
                    "FreeShippingType " +
                "FROM Coupon " +
                    "WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( sql );

            return RepositoryUtilities.ConvertTableToSchemaItemList(
                table );
        }
    }
}
