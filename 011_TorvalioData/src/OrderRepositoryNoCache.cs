/*
 * Reads and writes orders in the Orders table by building SQL text by hand and passing parameter
 * lists through the shared DataAccess helpers, and maps each result row to an Order in
 * CreateOneFromRow. Save sends new orders to an insert that reads back the identity value, and all
 * other orders to an update keyed on OrderID. The search, count, export and sum methods share one
 * pipeline: SearchFilterHelperNew builds the filter and fills a parameter list, then extra filter
 * parameters are appended, then an optional store filter and sort clause. Parameters are appended
 * in the same order as their placeholders appear in the text, and that order has to be kept. Most
 * selects also add a computed Total column, which filters and sort expressions can refer to by
 * name. Other members maintain the QB sync columns, read the table schema, and move the next order
 * number forward per database provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// Holds no fields of its own apart from a column-list constant, so each call goes to the
    /// database through DataAccess and DataAccessContext.
    /// </summary>
    public class OrderRepositoryNoCache : IOrderRepository
    {
        /// <summary>
        /// Column list used only by GetTableSchema to describe the Orders columns plus Total;
        /// adding a column here changes the schema items that method reports.
        /// </summary>
        private const string _allFieldNotEncryption =
            " OrderID, OrderDate, CustomerID, UserName, FirstName, LastName, Company, Address1, Address2, City, State, Zip, Country, " +
            "Phone, Fax, Email, ShippingFirstName, ShippingLastName, ShippingCompany, ShippingAddress1, ShippingAddress2, ShippingCity, " +
            "ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, CustomerComments, PaymentMethod, " +
            "ShippingMethod, Status, IPAddress, Subtotal, Tax, ShippingCost, CouponID, CouponDiscount, " +
            "BaseCurrencyCode, UserCurrencyCode, UserConversionRate, InvoiceNotes, ShippingID, GiftCertificateCode, GiftCertificate, " +
            "TrackingNumber, TrackingMethod, GiftRegistryID, ShowShippingAddress, HandlingFee, QbPostDate, QbReferenceCode, " +
            "ContainsRecurring, ParentID, PaymentToken, AvsAddrStatus, AvsZipStatus, CvvStatus, StoreID, QBTxnID, IsQBExported, PONumber, " +
            "IsTaxExempt, TaxExemptID, TaxExemptCountry, TaxExemptState, RedeemPoint, RedeemPrice, PointEarned, IsPointApplied, IsSubscriptionApplied " ;
        
        /// <summary>
        /// Inserts a new row and returns the same Order with OrderID set from the identity value
        /// the batch selects after the insert. OrderDate, Processed, Cancelled, QBTxnID, QbPostDate
        /// and QbReferenceCode are not in the column list, so they take whatever the table gives
        /// them on insert.
        /// </summary>
        private Order Create( Order order )
        {
            string sqlCommand =
		    	"INSERT INTO Orders " +
			    "( " +
			    "CustomerID, UserName, FirstName, LastName, Company, Address1, Address2, City, State, Zip, " +
			    "Country, Phone, Fax, Email, ShippingFirstName, ShippingLastName, " +
				"ShippingCompany, ShippingAddress1, ShippingAddress2, " +
				"ShippingCity, ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, CustomerComments, PaymentMethod, GatewayPaymentStatus, GatewayOrderID, " +
                "ShippingMethod, PaymentComplete, Status, IPAddress, Subtotal, Tax, ShippingCost, " +
                "CouponID, CouponDiscount, BaseCurrencyCode, UserCurrencyCode, UserConversionRate, InvoiceNotes, ShippingID, " +
                "GiftCertificateCode, GiftCertificate, TrackingNumber, TrackingMethod, GiftRegistryID, ShowShippingAddress, HandlingFee, " +
                "ContainsRecurring, ParentID, PaymentToken, AvsAddrStatus, AvsZipStatus, CvvStatus, StoreID, " +
                "isQBExported, PONumber, IsTaxExempt, TaxExemptID, TaxExemptCountry, TaxExemptState, RedeemPoint, RedeemPrice, PointEarned, IsPointApplied,IsSubscriptionApplied " +
			    " ) " +
			    "VALUES " +
                "(" +
                 "@CustomerID, @UserName, @FirstName, @LastName, @Company, @Address1, @Address2, @City, @State, @Zip, " +
                 "@Country, @Phone, @Fax, @Email, @ShippingFirstName, @ShippingLastName, " +
                "@ShippingCompany, @ShippingAddress1, @ShippingAddress2, " +
                "@ShippingCity, @ShippingState, @ShippingZip, @ShippingCountry, @ShippingPhone, @ShippingFax, @ShippingResidential, @CustomerComments, @PaymentMethod, @GatewayPaymentStatus, @GatewayOrderID, " +
                "@ShippingMethod, @PaymentComplete, @Status, @IPAddress, @Subtotal, @Tax, @ShippingCost, " +
                "@CouponID, @CouponDiscount, @BaseCurrencyCode, @UserCurrencyCode, @UserConversionRate, @InvoiceNotes, @ShippingID, " +
                "@GiftCertificateCode, @GiftCertificate, @TrackingNumber, @TrackingMethod, @GiftRegistryID, @ShowShippingAddress, @HandlingFee, " +
                "@ContainsRecurring, @ParentID, @PaymentToken, @AvsAddrStatus, @AvsZipStatus, @CvvStatus , @StoreID, " +
                "@isQBExported, @PONumber, @IsTaxExempt, @TaxExemptID, @TaxExemptCountry, @TaxExemptState, @RedeemPoint, @RedeemPrice, @PointEarned, @IsPointApplied,@IsSubscriptionApplied " +
                 " ); " +
			    "SELECT @@Identity; " ;

            // The arguments follow the placeholder order in the INSERT text one for one, so a
            // column added to the SQL needs its parameter at the matching position here.
            // IsQBExported is always written as false, so a new order always starts as not
            // exported.
            string orderID = DataAccess.ExecuteScalar( sqlCommand,
                    DataAccess.CreateParameterString( order.CustomerID ),
                    DataAccess.CreateParameterString( order.UserName ),
                    DataAccess.CreateParameterString( order.Billing.FirstName ),
				    DataAccess.CreateParameterString( order.Billing.LastName ),
				    DataAccess.CreateParameterString( order.Billing.Company ),
				    DataAccess.CreateParameterString( order.Billing.Address1 ),
				    DataAccess.CreateParameterString( order.Billing.Address2 ),
				    DataAccess.CreateParameterString( order.Billing.City ),
				    DataAccess.CreateParameterString( order.Billing.State ),
				    DataAccess.CreateParameterString( order.Billing.Zip ),
				    DataAccess.CreateParameterString( order.Billing.Country ),
				    DataAccess.CreateParameterString( order.Billing.Phone ),
				    DataAccess.CreateParameterString( order.Billing.Fax ),
				    DataAccess.CreateParameterString( order.Email ),
                    DataAccess.CreateParameterString( order.Shipping.FirstName ),
                    DataAccess.CreateParameterString( order.Shipping.LastName ),
                    DataAccess.CreateParameterString( order.Shipping.Company ),
                    DataAccess.CreateParameterString( order.Shipping.Address1 ),
                    DataAccess.CreateParameterString( order.Shipping.Address2 ),
                    DataAccess.CreateParameterString( order.Shipping.City ),
                    DataAccess.CreateParameterString( order.Shipping.State ),
                    DataAccess.CreateParameterString( order.Shipping.Zip ),
                    DataAccess.CreateParameterString( order.Shipping.Country ),
                    DataAccess.CreateParameterString( order.Shipping.Phone ),
                    DataAccess.CreateParameterString( order.Shipping.Fax ),
                    DataAccess.CreateParameterBool( order.Shipping.Residential ),
                    DataAccess.CreateParameterString( order.CustomerComments ),
                    DataAccess.CreateParameterString( order.PaymentMethod ),
                    DataAccess.CreateParameterString( order.GatewayPaymentStatus ), 
                    DataAccess.CreateParameterString( order.GatewayOrderID ),
                    DataAccess.CreateParameterString( order.ShippingMethod ),
                    DataAccess.CreateParameterBool( order.PaymentComplete ),               
                    DataAccess.CreateParameterString( order.Status ),
				    DataAccess.CreateParameterString( order.IPAddress ),
				    DataAccess.CreateParameterDecimalMoney( order.Subtotal ),
				    DataAccess.CreateParameterDecimalMoney( order.Tax ),
                    DataAccess.CreateParameterDecimalMoney( order.ShippingCost ),
                    DataAccess.CreateParameterString( order.CouponID ),
                    DataAccess.CreateParameterDecimalMoney( order.CouponDiscount ),
                    DataAccess.CreateParameterString( order.BaseCurrencyCode ),
                    DataAccess.CreateParameterString( order.UserCurrencyCode ),
                    DataAccess.CreateParameterDouble( order.UserConversionRate ),                                     
                    DataAccess.CreateParameterString( order.InvoiceNotes ),
                    DataAccess.CreateParameterString( order.ShippingID ),
                    DataAccess.CreateParameterString( order.GiftCertificateCode ),
                    DataAccess.CreateParameterDecimal( order.GiftCertificate ),
                    DataAccess.CreateParameterString( order.TrackingNumber ),
                    DataAccess.CreateParameterString( order.TrackingMethod ),
                    DataAccess.CreateParameterString( ConvertUtilities.ToInt32( order.GiftRegistryID ).ToString() ),
                    DataAccess.CreateParameterBool( order.ShowShippingAddress ),
                    DataAccess.CreateParameterDecimalMoney( order.HandlingFee ),
                    DataAccess.CreateParameterBool( order.ContainsRecurring ),
                    DataAccess.CreateParameterString( order.ParentID ),
                    DataAccess.CreateParameterString( order.PaymentToken ),
                    DataAccess.CreateParameterString( order.AvsAddrStatus ),
                    DataAccess.CreateParameterString( order.AvsZipStatus ),
                    DataAccess.CreateParameterString( order.CvvStatus ),
                    DataAccess.CreateParameterString( order.StoreID ),
                    DataAccess.CreateParameterBool( false ),        
                    DataAccess.CreateParameterString( order.PONumber ),
                    DataAccess.CreateParameterBool( order.IsTaxExempt ),
                    DataAccess.CreateParameterString( order.TaxExemptID ),
                    DataAccess.CreateParameterString( order.TaxExemptCountry ),
                    DataAccess.CreateParameterString( order.TaxExemptState ),
                    DataAccess.CreateParameterInt32( order.RedeemPoint ),
                    DataAccess.CreateParameterDecimalMoney( order.RedeemPrice ),
                    DataAccess.CreateParameterInt32( order.PointEarned ),
                    DataAccess.CreateParameterBool( order.IsPointApplied ),
                    DataAccess.CreateParameterBool( order.IsSubscriptionApplied )
                    );

            // ExecuteScalar returns the result as a string, and it becomes the order's ID without
            // any conversion.
            order.OrderID = orderID;

            return order;
        }
        /// <summary>
        /// Writes every column named in the SET clause from the order and leaves the others
        /// unchanged, so ShippingID, GiftRegistryID, ShowShippingAddress, ParentID, PaymentToken,
        /// QbPostDate and QbReferenceCode keep their stored values on update. Unlike Create, this
        /// writes OrderDate, Processed, Cancelled and QBTxnID, and it returns the same Order
        /// instance it was given.
        /// </summary>
        private Order Update( Order order )
        {
            string sqlCommand =
                "UPDATE Orders " +
                "SET " +
                "CustomerID = @CustomerID, OrderDate = @OrderDate, UserName = @UserName, " +
                    "FirstName = @FirstName, LastName = @LastName, Company = @Company, " +
                    "Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, " +
                    "Zip = @Zip, Country = @Country, Phone = @Phone, Fax = @Fax, Email = @Email, " +
                    "ShippingFirstName = @ShippingFirstName, ShippingLastName = @ShippingLastName, " +
                    "ShippingCompany = @ShippingCompany, ShippingAddress1 = @ShippingAddress1, " +
                    "ShippingAddress2 = @ShippingAddress2, ShippingCity = @ShippingCity, " +
                    "ShippingState = @ShippingState, ShippingZip = @ShippingZip, " +
                    "ShippingCountry = @ShippingCountry, ShippingPhone = @ShippingPhone, " +
                    "ShippingFax = @ShippingFax, ShippingResidential = @ShippingResidential, " +
                    "PaymentMethod = @PaymentMethod, GatewayPaymentStatus = @GatewayPaymentStatus, 	 GatewayOrderID = @GatewayOrderID, ShippingMethod = @ShippingMethod, " +
                    "PaymentComplete = @PaymentComplete, " +
                    "Processed = @Processed, Status = @Status, Cancelled = @Cancelled, " +
                    "IPAddress = @IPAddress, Subtotal = @Subtotal, Tax = @Tax, ShippingCost = @ShippingCost, " +
                    "CouponID = @CouponID, CouponDiscount = @CouponDiscount, " +
                    "CustomerComments = @CustomerComments, " +
                    "BaseCurrencyCode = @BaseCurrencyCode, UserCurrencyCode = @UserCurrencyCode, " +
                    "UserConversionRate = @UserConversionRate, InvoiceNotes = @InvoiceNotes, " +
                    "GiftCertificateCode = @GiftCertificateCode, GiftCertificate = @GiftCertificate, " +
                   "TrackingNumber = @TrackingNumber, TrackingMethod = @TrackingMethod, " +
                    "HandlingFee = @HandlingFee, " +
                    "ContainsRecurring = @ContainsRecurring, " +
                    "AvsAddrStatus = @AvsAddrStatus, AvsZipStatus = @AvsZipStatus, CvvStatus = @CvvStatus , " +
                    "StoreID = @StoreID, QBTxnID = @QBTxnID, IsQBExported = @IsQBExported, PONumber = @PONumber, " +
                    "IsTaxExempt = @IsTaxExempt, TaxExemptID = @TaxExemptID, TaxExemptCountry = @TaxExemptCountry, " +
                    "TaxExemptState = @TaxExemptState, RedeemPoint = @RedeemPoint, " +
                    "RedeemPrice = @RedeemPrice, PointEarned = @PointEarned, IsPointApplied = @IsPointApplied,  IsSubscriptionApplied = @IsSubscriptionApplied " +
                "WHERE OrderID = @OrderID; " ;
            
                // Parameter order has to match the SET clause and then the WHERE clause, which is
                // why the OrderID parameter comes last.
                DataAccess.ExecuteNonQuery( sqlCommand,
                    DataAccess.CreateParameterString( order.CustomerID ),
                    DataAccess.CreateParameterDateTime( order.OrderDate ),
                    DataAccess.CreateParameterString( order.UserName ),
                    DataAccess.CreateParameterString( order.Billing.FirstName ),
                    DataAccess.CreateParameterString( order.Billing.LastName ),
                    DataAccess.CreateParameterString( order.Billing.Company ),
                    DataAccess.CreateParameterString( order.Billing.Address1 ),
                    DataAccess.CreateParameterString( order.Billing.Address2 ),
                    DataAccess.CreateParameterString( order.Billing.City ),
                    DataAccess.CreateParameterString( order.Billing.State ),
                    DataAccess.CreateParameterString( order.Billing.Zip ),
                    DataAccess.CreateParameterString( order.Billing.Country ),
                    DataAccess.CreateParameterString( order.Billing.Phone ),
                    DataAccess.CreateParameterString( order.Billing.Fax ),
                    DataAccess.CreateParameterString( order.Email ),
                    DataAccess.CreateParameterString( order.Shipping.FirstName ),
                    DataAccess.CreateParameterString( order.Shipping.LastName ),
                    DataAccess.CreateParameterString( order.Shipping.Company ),
                    DataAccess.CreateParameterString( order.Shipping.Address1 ),
                    DataAccess.CreateParameterString( order.Shipping.Address2 ),
                    DataAccess.CreateParameterString( order.Shipping.City ),
                    DataAccess.CreateParameterString( order.Shipping.State ),
                    DataAccess.CreateParameterString( order.Shipping.Zip ),
                    DataAccess.CreateParameterString( order.Shipping.Country ),
                    DataAccess.CreateParameterString( order.Shipping.Phone ),
                    DataAccess.CreateParameterString( order.Shipping.Fax ),
                    DataAccess.CreateParameterBool( order.Shipping.Residential ),
                    DataAccess.CreateParameterString( order.PaymentMethod ),
                    DataAccess.CreateParameterString( order.GatewayPaymentStatus ),
                    DataAccess.CreateParameterString( order.GatewayOrderID ),
                    DataAccess.CreateParameterString( order.ShippingMethod ),
                    DataAccess.CreateParameterBool( order.PaymentComplete ),
                    DataAccess.CreateParameterBool( order.Processed ),   
                    DataAccess.CreateParameterString( order.Status ),
                    DataAccess.CreateParameterBool( order.Cancelled ),   
                    DataAccess.CreateParameterString( order.IPAddress ),
                    DataAccess.CreateParameterDecimalMoney( order.Subtotal ),
                    DataAccess.CreateParameterDecimalMoney( order.Tax ),
                    DataAccess.CreateParameterDecimalMoney( order.ShippingCost ),
                    DataAccess.CreateParameterString( order.CouponID ),
                    DataAccess.CreateParameterDecimalMoney( order.CouponDiscount ),              
                    DataAccess.CreateParameterString( order.CustomerComments ),
                    DataAccess.CreateParameterString( order.BaseCurrencyCode ),
                    DataAccess.CreateParameterString( order.UserCurrencyCode ),
                    DataAccess.CreateParameterDouble( order.UserConversionRate ),
                    DataAccess.CreateParameterString( order.InvoiceNotes ),
                    DataAccess.CreateParameterString( order.GiftCertificateCode ),
                    DataAccess.CreateParameterDecimal( order.GiftCertificate ),
                    DataAccess.CreateParameterString( order.TrackingNumber ),
                    DataAccess.CreateParameterString( order.TrackingMethod ),
                    DataAccess.CreateParameterDecimalMoney( order.HandlingFee ),
                    DataAccess.CreateParameterBool( order.ContainsRecurring ),
                    DataAccess.CreateParameterString( order.AvsAddrStatus ),
                    DataAccess.CreateParameterString( order.AvsZipStatus ),
                    DataAccess.CreateParameterString( order.CvvStatus ),
                    DataAccess.CreateParameterString( order.StoreID.ToString() ),
                    DataAccess.CreateParameterString( order.QBTxnID ),
                    DataAccess.CreateParameterBool( order.IsQBExported ),
                    DataAccess.CreateParameterString( order.PONumber ),
                    DataAccess.CreateParameterBool( order.IsTaxExempt ),
                    DataAccess.CreateParameterString( order.TaxExemptID ),
                    DataAccess.CreateParameterString( order.TaxExemptCountry ),
                    DataAccess.CreateParameterString( order.TaxExemptState ),
                    DataAccess.CreateParameterInt32( order.RedeemPoint ),
                    DataAccess.CreateParameterDecimalMoney( order.RedeemPrice ),
                    DataAccess.CreateParameterInt32( order.PointEarned ),
                    DataAccess.CreateParameterBool( order.IsPointApplied ),
                    DataAccess.CreateParameterBool( order.IsSubscriptionApplied ),
                    DataAccess.CreateParameterString( order.OrderID )
                    );            

            return order;
        }

        /// <summary>
        /// Deletes the dependent rows before the Orders row: gift certificates and order items
        /// through their repositories, then notes and tracking rows, then the order. Run it inside
        /// a transaction, as Delete does, so a failure part way does not leave only some of these
        /// gone.
        /// </summary>
        private void DeleteOrderAndRelatedDetails( string orderID )
        {
            DataAccessContext.GiftCertificateRepository.DeleteByOrderID( orderID );
            DataAccessContext.OrderItemRepository.DeleteByOrderID( orderID );

            string sqlDeleteCommand =
                "DELETE FROM OrderNote WHERE OrderID = @OrderID; " +
                "DELETE FROM OrderTracking WHERE OrderID = @OrderID; " +
                "DELETE FROM Orders WHERE OrderID = @OrderID; " ;


            // The batch uses @OrderID three times, and one parameter is supplied for each use, in
            // order.
            DataAccess.ExecuteNonQuery( sqlDeleteCommand,
                DataAccess.CreateParameterString( orderID ),
                DataAccess.CreateParameterString( orderID ),
                DataAccess.CreateParameterString( orderID )
                );
        }

        private string CreateTotalSqlNoAs()
        {
            // Computes the order total in SQL. For example, subtotal 100, tax 8, shipping 10,
            // handling 2, coupon 5, redeemed points 3 and gift certificate 20 gives 100 + 8 + 10 +
            // 2 - 5 - 3 - 20 = 92.
            return " (Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - RedeemPrice - GiftCertificate) "; 
        }

        private string CreateTotalSql()
        {
            // Adds the Total alias, so the select lists that use this get a Total column next to
            // the stored ones.
            return CreateTotalSqlNoAs() + " AS Total ";
        }

        private string CreateSearchFieldName( string fieldName )
        {
            // Lets a search on the field "Total" (compared without case, after trimming) filter on
            // the computed expression, because Orders has no stored Total column. Any other field
            // name is passed through unchanged.
            if (String.Compare( fieldName.Trim(), "Total", true ) == 0)
                return CreateTotalSqlNoAs();
            else
                return fieldName;
        }

        /// <summary>
        /// Accepts a sort text only if every comma-separated part is one column name made of
        /// letters, digits, '_', '.', '[' or ']', optionally followed by ASC or DESC in any case.
        /// For example, "OrderDate DESC, OrderID" passes, while "OrderDate DESC extra" (three
        /// words) and "Order-Date" (a hyphen) fail.
        /// </summary>
        private static bool IsSortExpression( string sortBy )
        {
            foreach (string part in sortBy.Split( ',' ))
            {
                string[] words = part.Trim().Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
                // An empty part, such as the one after a trailing comma, makes the whole sort text
                // invalid.
                if (words.Length == 0 || words.Length > 2)
                    return false;
                if (words.Length == 2 &&
                    !words[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) &&
                    !words[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase ))
                    return false;
                foreach (char c in words[0])
                {
                    if (!Char.IsLetterOrDigit( c ) && c != '_' && c != '.' && c != '[' && c != ']')
                        return false;
                }
            }
            return true;
        }

        private string CreateSortByText( string sortBy )
        {
            // Returns an empty string for a null or blank sort, and throws ArgumentException for
            // text that IsSortExpression rejects. If the text starts with "total", the whole text
            // is lowercased and every "total" in it is replaced by the total expression. For
            // example, "Total DESC" becomes "ORDER BY (Subtotal + ... - GiftCertificate) desc".
            // Any other valid text is used as written.
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!IsSortExpression( sortBy ))
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else if (sortBy.ToLower().Trim().StartsWith( "total" ))
                return "ORDER BY " + 
                    sortBy.ToLower().Replace( "total",
                    "(Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - RedeemPrice - GiftCertificate)" );
            else
                return "ORDER BY " + sortBy;
        }

        private DateTime ConvertToDateTime( object obj )
        {
            // Maps DBNull, null and an empty string to DateTime.MinValue; anything else goes
            // through Convert.ToDateTime, which throws if the value cannot be read as a date.
            if (obj == DBNull.Value || obj == null || obj.ToString() == "" )
                return DateTime.MinValue;
            else
                return Convert.ToDateTime( obj );
        }

        /// <summary>
        /// Builds an Order from one row of a SELECT *. The row must contain every column read here,
        /// including ShippedDate, Processed and Cancelled, or the indexer throws. Text columns use
        /// ToString, so DBNull becomes an empty string. The computed Total column is not read back.
        /// </summary>
        private Order CreateOneFromRow( DataRow row )
        {
            Order tempOrder = new Order();
            tempOrder.OrderID = row["OrderID"].ToString();
            tempOrder.CustomerID = row["CustomerID"].ToString();
            tempOrder.OrderDate = ConvertToDateTime( row["OrderDate"] );
            tempOrder.UserName = row["UserName"].ToString();
            tempOrder.Billing = new Address(
                row["FirstName"].ToString(), row["LastName"].ToString(), row["Company"].ToString(),
                row["Address1"].ToString(), row["Address2"].ToString(),
                row["City"].ToString(), row["State"].ToString(), row["Zip"].ToString(),
                row["Country"].ToString(), row["Phone"].ToString(), row["Fax"].ToString() );
            tempOrder.Email = row["Email"].ToString();            
            // The shipping address is an Address wrapped with the residential flag, which is
            // converted from the ShippingResidential column.
            tempOrder.Shipping = new ShippingAddress(
                new Address(row["ShippingFirstName"].ToString(), row["ShippingLastName"].ToString(), row["ShippingCompany"].ToString(),
                row["ShippingAddress1"].ToString(), row["ShippingAddress2"].ToString(),
                row["ShippingCity"].ToString(), row["ShippingState"].ToString(), row["ShippingZip"].ToString(),
                row["ShippingCountry"].ToString(), row["ShippingPhone"].ToString(), row["ShippingFax"].ToString() ),
                ConvertUtilities.ToBoolean( row["ShippingResidential"] ) );
            tempOrder.CustomerComments = row["CustomerComments"].ToString();
            // Uses the local helper, so a missing ship date becomes DateTime.MinValue rather than
            // an exception.
            tempOrder.ShippedDate = ConvertToDateTime( row["ShippedDate"] );
            tempOrder.ShippingMethod = row["ShippingMethod"].ToString();
            tempOrder.PaymentMethod = row["PaymentMethod"].ToString();
            tempOrder.IPAddress = row["IPAddress"].ToString();
            tempOrder.CouponID = row["CouponID"].ToString();   
            tempOrder.PaymentMethod = row["PaymentMethod"].ToString();
            tempOrder.GatewayPaymentStatus = row["GatewayPaymentStatus"].ToString();
            tempOrder.GatewayOrderID = row["GatewayOrderID"].ToString();
            tempOrder.PaymentComplete = ConvertUtilities.ToBoolean( row["PaymentComplete"] );                     
            tempOrder.Processed = ConvertUtilities.ToBoolean( row["Processed"] );  
            tempOrder.Cancelled = ConvertUtilities.ToBoolean( row["Cancelled"] );
            tempOrder.Status = row["Status"].ToString();
            tempOrder.Subtotal = ConvertUtilities.ToDecimal( row["Subtotal"] );
            tempOrder.Tax = ConvertUtilities.ToDecimal( row["Tax"] );
            tempOrder.ShippingCost = ConvertUtilities.ToDecimal( row["ShippingCost"] );
            tempOrder.CouponDiscount = ConvertUtilities.ToDecimal( row["CouponDiscount"] );
            tempOrder.BaseCurrencyCode = row["BaseCurrencyCode"].ToString();
            tempOrder.UserCurrencyCode = row["UserCurrencyCode"].ToString();
            tempOrder.UserConversionRate = ConvertUtilities.ToDouble( row["UserConversionRate"] );
            tempOrder.InvoiceNotes = row["InvoiceNotes"].ToString();
            tempOrder.GiftCertificateCode = row["GiftCertificateCode"].ToString();
            tempOrder.GiftCertificate = ConvertUtilities.ToDecimal( row["GiftCertificate"] );
            tempOrder.TrackingNumber = row["TrackingNumber"].ToString();
            tempOrder.TrackingMethod = row["TrackingMethod"].ToString();
            tempOrder.GiftRegistryID = row["GiftRegistryID"].ToString();
            tempOrder.ShowShippingAddress =
               ConvertUtilities.ToBoolean( row["ShowShippingAddress"] );
            tempOrder.ShippingID = row["ShippingID"].ToString();
            tempOrder.HandlingFee = ConvertUtilities.ToDecimal( row["HandlingFee"] );
            // QbPostDate goes through ConvertUtilities rather than the local ConvertToDateTime
            // helper.
            tempOrder.QbPostDate = ConvertUtilities.ToDateTime( row["QbPostDate"] );
            tempOrder.QbReferenceCode = row["QbReferenceCode"].ToString();
            tempOrder.ContainsRecurring = ConvertUtilities.ToBoolean( row["ContainsRecurring"] );
            tempOrder.ParentID = row["ParentID"].ToString();
            tempOrder.PaymentToken = row["PaymentToken"].ToString();
            tempOrder.AvsAddrStatus = row["AvsAddrStatus"].ToString();
            tempOrder.AvsZipStatus = row["AvsZipStatus"].ToString();
            tempOrder.CvvStatus = row["CvvStatus"].ToString();
            tempOrder.StoreID = row["StoreID"].ToString();
            tempOrder.QBTxnID = row["QBTxnID"].ToString();
            tempOrder.IsQBExported = ConvertUtilities.ToBoolean( row["IsQBExported"] );
            tempOrder.PONumber = ConvertUtilities.ToString( row["PONumber"] );
            tempOrder.IsTaxExempt = ConvertUtilities.ToBoolean( row["IsTaxExempt"] );
            tempOrder.TaxExemptID = row["TaxExemptID"].ToString();
            tempOrder.TaxExemptCountry = row["TaxExemptCountry"].ToString();
            tempOrder.TaxExemptState = row["TaxExemptState"].ToString();
            tempOrder.RedeemPoint = ConvertUtilities.ToInt32( row["RedeemPoint"] );
            tempOrder.RedeemPrice = ConvertUtilities.ToDecimal( row["RedeemPrice"] );
            tempOrder.PointEarned = ConvertUtilities.ToInt32( row["PointEarned"] );
            tempOrder.IsPointApplied = ConvertUtilities.ToBoolean( row["IsPointApplied"] );
            tempOrder.IsSubscriptionApplied = ConvertUtilities.ToBoolean( row["IsSubscriptionApplied"] );

            return tempOrder;
            
        }

        private string CreateStoreFilter( string storeID, ArrayList parameterList )
        {
            if (!string.IsNullOrEmpty( storeID ))
            {
                parameterList.Add( DataAccess.CreateParameterString( storeID ) );
                return "AND StoreID = @StoreID ";
            }
            else
                return " ";
        }

        /// <summary>
        /// Returns every matching row with all columns plus Total, in the requested sort order. The
        /// query is filter command, then store filter, then sort clause, and the parameter list is
        /// filled in that same order.
        /// </summary>
        private DataTable SearchOrderPrivate(
            string sortBy, 
            SearchFilter searchFilter,
            string extraFilter,
            string storeID,
            params DbParameter[] parameterExtraFilter )
        {
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
            string filterCommand = searchHelper.CreateCommandWithWhere(
                searchFilter, 
                CreateSearchFieldName(searchFilter.FieldName), 
                extraFilter, 
                parameterList );

            // Extra parameters go after those made by the filter helper, because their
            // placeholders are inside extraFilter, which the helper places after its own
            // condition.
            foreach (DbParameter parameter in parameterExtraFilter)
            {
                parameterList.Add( parameter );
            }

            // CreateStoreFilter is called while the string is being built, which is when it
            // appends its parameter to parameterList; the list is converted only after that.
            DataTable table =
                DataAccess.ExecuteSelect( 
                    "SELECT *, " + CreateTotalSql() +
			        "FROM Orders " + filterCommand + 
                    CreateStoreFilter( storeID, parameterList ) +
                    CreateSortByText(sortBy) + "; ",
                    DataAccess.ConvertArrayListToDbParameters(parameterList) );

            return table;
        }

        /// <summary>
        /// Returns one page, selecting rows startIndex through endIndex inclusive, both zero based.
        /// For example, startIndex 0 and endIndex 9 become "rownum between 1 and 10", which is ten
        /// rows. Rows are numbered over the sort clause inside a CTE, and only the requested range
        /// is sent back.
        /// </summary>
        private DataTable SearchOrderPrivate(
            string sortBy,
            SearchFilter searchFilter,
            string extraFilter,
            string storeID, 
            int startIndex, 
            int endIndex , 
            params DbParameter[] parameterExtraFilter )
        {
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
            string filterCommand = searchHelper.CreateCommandWithWhere(
                searchFilter, 
                CreateSearchFieldName( searchFilter.FieldName ),
                extraFilter,
                parameterList );

            foreach (DbParameter parameter in parameterExtraFilter)
            {
                parameterList.Add( parameter );
            }

            // ROW_NUMBER needs an ORDER BY, so OrderID is used when no sort is given.
            string sortByText = CreateSortByText( sortBy );
            if (sortByText == "")
                sortByText = "ORDER BY OrderID";

            // The filtered select, with Total, runs as a derived table, and the row number is
            // computed over it using the sort text. A total sort becomes the full expression over
            // Subtotal, Tax and the other columns that the derived table exposes.
            string query =
                    "SELECT ROW_NUMBER() over ( " +  sortByText + ") as rownum,  * FROM " +
                    "(SELECT *, " + CreateTotalSql() +
                    "FROM Orders " + filterCommand +
                    CreateStoreFilter( storeID, parameterList ) +
                    ") AS SearchOrder " ; 


            // The page bounds are integers written straight into the text, shifted by one because
            // ROW_NUMBER starts at 1.
            string queryFilter = "with SearchResult as (" +
                query +
                ")  select * from SearchResult where rownum between " + ( startIndex + 1 ) +
                " and " + ( endIndex + 1 ) + ";";

            DataTable table =
                DataAccess.ExecuteSelect( queryFilter, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            return table;
        }

        /// <summary>
        /// Counts the rows that match the same filter, extra filter and store filter as the search,
        /// without paging. sortBy is not used, because the order does not change a count.
        /// </summary>
        private int GetCountSearchOrderPrivate(
            string sortBy,
            SearchFilter searchFilter,
            string extraFilter,
            string storeID,
            params DbParameter[] parameterExtraFilter )
        {
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
            string filterCommand = searchHelper.CreateCommandWithWhere(
                searchFilter,
                CreateSearchFieldName( searchFilter.FieldName ),
                extraFilter,
                parameterList );

            foreach (DbParameter parameter in parameterExtraFilter)
            {
                // Each extra parameter is created again as a string parameter from its value,
                // instead of the original DbParameter object being added.
                parameterList.Add( DataAccess.CreateParameterString(parameter.Value.ToString()) );
            }

            string count =                
                DataAccess.ExecuteScalar(
                    "SELECT COUNT(*) AS Row FROM Orders " + 
                    filterCommand + CreateStoreFilter( storeID, parameterList ),
                    DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            return Convert.ToInt32( count );
        }

        /// <summary>
        /// Runs the unpaged search and reports its row count through howManyItems. It then makes
        /// OrderID the table's primary key, which requires OrderID values to be unique and non-null
        /// in the result.
        /// </summary>
        private DataTable SearchOrderPrivate(
            string sortBy,
            SearchFilter searchFilter, 
            string extraFilter,
            string storeID, 
            out int howManyItems, 
            params DbParameter[] parameterExtraFilter )
        {
            DataTable table = SearchOrderPrivate( sortBy, searchFilter, extraFilter, storeID, parameterExtraFilter );
            howManyItems = table.Rows.Count;

            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["OrderID"];
            table.PrimaryKey = keys;
 
            return table;
        }

        /// <summary>
        /// Turns the processed filter into SQL. ShowTrue and ShowFalse compare against the
        /// provider's boolean literal, and any other value gives "1 = 1", which is always true, so
        /// the AND in CreateExtraFilter still forms a valid condition.
        /// </summary>
        private string CreateProcessedFilter( BoolFilter processStatus )
        {
            if (processStatus == BoolFilter.ShowTrue)
            {
                return "Processed = " + DataAccess.CreateLiteralBool( true );
            }
            else if (processStatus == BoolFilter.ShowFalse)
            {
                return "Processed = " + DataAccess.CreateLiteralBool( false );
            }
            else
            {
                return "1 = 1";
            }
        }

        /// <summary>
        /// Same pattern as the processed filter, applied to PaymentComplete; any value other than
        /// ShowTrue or ShowFalse matches every row.
        /// </summary>
        private string CreatePaymentFilter( BoolFilter paymentStatus )
        {
            if (paymentStatus == BoolFilter.ShowTrue)
            {
                return "PaymentComplete = " + DataAccess.CreateLiteralBool( true );
            }
            else if (paymentStatus == BoolFilter.ShowFalse)
            {
                return "PaymentComplete = " + DataAccess.CreateLiteralBool( false );
            }
            else
            {
                return "1 = 1 ";
            }
        }

        /// <summary>
        /// Joins the two flag conditions with AND. For example, ShowTrue for processing plus any
        /// other value for payment gives "Processed = &lt;true literal&gt; AND 1 = 1 ". No
        /// parameters are made, because the values go in as literals.
        /// </summary>
        private string CreateExtraFilter( OrderCreateExtraFilter extraFilter )
        {
            string filter = string.Empty;

            filter += CreateProcessedFilter( extraFilter.ProcessStatus );
            filter += " AND ";
            filter += CreatePaymentFilter( extraFilter.PaymentStatus );

            return filter;
        }

        private IList<Order> ConvertTableToList( DataTable table )
        {
            // Converts all rows, passing the row count as an inclusive end; the bounds check in
            // the loop stops it at the last row.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Converts rows startIndex through endIndex inclusive and stops early when the table runs
        /// out. For example, startIndex 0 and endIndex 2 on a five-row table gives rows 0, 1 and 2;
        /// startIndex 3 and endIndex 9 gives rows 3 and 4.
        /// </summary>
        private IList<Order> ConvertTableToList(
            DataTable table,     
            int startIndex, 
            int endIndex )
        {
            IList<Order> orders = new List<Order>();

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i >= table.Rows.Count)
                    break;

                orders.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return orders;
        }

        /// <summary>
        /// Converts the first row rows of the table, from index 0. startIndex and endIndex are not
        /// used; callers pass the result of the paged query, which already holds only the requested
        /// page.
        /// </summary>
        private IList<Order> ConvertTableToList(
           DataTable table,
           int startIndex,
           int endIndex,
           int row )
        {
            IList<Order> orders = new List<Order>();

            for (int i = 0; i < row; i++)
            {
                orders.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return orders;
        }

        /// <summary>
        /// Inserts a placeholder row with only UserName set, so that the table's auto-number moves
        /// forward by one. Used only by the OleDb branch of SetStartupOrderID.
        /// </summary>
        private void InsertDummyData()
        {
            DataAccess.ExecuteNonQuery( "INSERT INTO Orders (UserName) VALUES ('a')" );
        }

        /// <summary>
        /// Removes a placeholder row by its ID; the number it used stays consumed.
        /// </summary>
        private void DeleteDummyData( int orderID )
        {
            string sqlCommand =
                "DELETE FROM Orders WHERE OrderID = @OrderID;";

            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterInt32( orderID ) );
        }

        /// <summary>
        /// Reseeds the SQL Server identity to one less than the requested ID, so the next inserted
        /// order gets that ID. For example, orderID 1000 reseeds to 999. The value is an int
        /// written straight into the DBCC command text.
        /// </summary>
        private void SqlSetIdentity( int orderID )
        {
            int size = orderID - 1;

            DataAccess.ExecuteNonQuery( "DBCC CHECKIDENT (Orders, RESEED, " + size.ToString() + ")" );
        }

        private string CreateFromDateWithAnd(
            DateTime? from, ArrayList parameter )
        {
            if (from == null)
                return String.Empty;

            // Drops the time of day, so the range starts at midnight of the from date. For
            // example, a from value at 14:20 becomes 00:00:00 on the same day.
            DateTime dateTime =
                new DateTime( from.Value.Year, from.Value.Month,
                    from.Value.Day, 0, 0, 0 );

            parameter.Add( DataAccess.CreateParameterDateTime( dateTime ) );

            // Returns the condition only after adding its parameter; the caller must call this
            // before CreateToDateWithAnd so the parameter order matches the text.
            return " AND OrderDate >= @FromOrderDate ";
        }

        private string CreateToDateWithAnd(
            DateTime? to, ArrayList parameter )
        {
            if (to == null)
                return String.Empty;

            // Moves the end to 23:59:59 of the to date, so orders placed later that day are
            // included.
            DateTime dateTime =
                new DateTime( to.Value.Year, to.Value.Month,
                    to.Value.Day, 23, 59, 59 );

            parameter.Add( DataAccess.CreateParameterDateTime( dateTime ) );

            return " AND OrderDate <= @ToOrderDate ";
        }

        /// <summary>
        /// Builds the WHERE for GetOrder. A positive startOrderID wins and selects later order IDs;
        /// otherwise a positive numberOfDays keeps orders whose day difference from today is at
        /// most that many. If neither is positive, the result is just ";" and every order is
        /// returned. For example, startOrderID 0 and numberOfDays 7 gives the date condition with 7
        /// as its parameter.
        /// </summary>
        private static string GenerateCondition( int startOrderID, int numberOfDays, ArrayList parameterLists )
        {
            string filter = ";";

            if (startOrderID > 0)
            {
                filter = "WHERE OrderID > @StartOrderID;";

                parameterLists.Add( DataAccess.CreateParameterInt32( startOrderID ) );
            }
            else if (numberOfDays > 0)
            {
                filter = "WHERE " + DbImplementation.Sql.DateDiffWithToday( "OrderDate" ) + " <= @NumberOfDays ;";

                parameterLists.Add( DataAccess.CreateParameterInt32( numberOfDays ) );
            }
            return filter;
        }


        /// <summary>
        /// OrderID "0" marks an order that has never been saved; any other value, including an
        /// empty string, goes to Update.
        /// </summary>
        public Order Save( Order orders )
        {
            Order result;

            if (orders.OrderID == "0")
                result = Create( orders );
            else
                result = Update( orders );

            return result;
        }

        /// <summary>
        /// Returns null when no row has that ID, or otherwise the first row mapped to an Order.
        /// </summary>
        public Order GetOne( string orderID )
        {
            string sqlCommand =
                "SELECT *, " + CreateTotalSql() + "FROM Orders WHERE OrderID = @OrderID; ";

            DataTable table =
                DataAccess.ExecuteSelect( sqlCommand, DataAccess.CreateParameterString( orderID ) );

            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );
            else
                return null;
        }

        public void Delete( string orderID )
        {
            // All the deletes share one transaction scope. Complete is called only after
            // DeleteOrderAndRelatedDetails returns, so an exception skips it.
            using (DataTransactionScope dataTransaction =
                   new DataTransactionScope())
            {

                DeleteOrderAndRelatedDetails( orderID );
                
                dataTransaction.Complete();
            }
        }

        /// <summary>
        /// Paged search with raw extra filter text. It runs two queries: one for the page and one
        /// for the count. howManyItems is the total number of matches, not the size of the page, so
        /// a caller can work out how many pages there are.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy, 
            SearchFilter searchFilter,
            string extraFilter, 
            string storeID,
            int startIndex, 
            int endIndex,  
            out int howManyItems,
            params DbParameter[] parameterExtraFilter )
        {
            DataTable table =
                SearchOrderPrivate( sortBy, searchFilter, extraFilter, storeID, startIndex, endIndex , parameterExtraFilter );

            howManyItems = 
                GetCountSearchOrderPrivate( sortBy, searchFilter, extraFilter, storeID, parameterExtraFilter);

            // The paged query has already cut the rows down to the page, so all rows in the table
            // are converted here.
            return ConvertTableToList(table, startIndex, endIndex, table.Rows.Count );
        }

        /// <summary>
        /// Same as the raw-text paged search, except the extra filter text is built from the
        /// processed and payment flags. That text is built once and used for both the page and the
        /// count, so both see the same condition.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy,
            SearchFilter searchFilter,
            OrderCreateExtraFilter extraFilter,
            string storeID, 
            int startIndex, 
            int endIndex, 
            out int howManyItems,
            params DbParameter[] parameterExtraFilter )
        {
            string filterText = CreateExtraFilter( extraFilter );

            DataTable table =
                SearchOrderPrivate( sortBy, searchFilter, filterText, storeID, startIndex, endIndex , parameterExtraFilter );

            howManyItems =
                GetCountSearchOrderPrivate( sortBy, searchFilter, filterText, storeID, parameterExtraFilter );

            return ConvertTableToList(table, startIndex, endIndex, table.Rows.Count );
        }                

        /// <summary>
        /// Unpaged search: returns every match, and howManyItems equals the number of orders in the
        /// returned list.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy,
            SearchFilter searchFilter,
            string extraFilter,
            string storeID, 
            out int howManyItems,
            params DbParameter[] parameterExtraFilter )
        {
            DataTable table =
                SearchOrderPrivate( sortBy, searchFilter, extraFilter, storeID, out howManyItems, parameterExtraFilter );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Unpaged search with the processed and payment flags turned into filter text before the
        /// shared search runs.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy,
            SearchFilter searchFilter,
            OrderCreateExtraFilter extraFilter,
            string storeID,           
            out int howManyItems,
            params DbParameter[] parameterExtraFilter )
        {
            string filterText = CreateExtraFilter( extraFilter );

            DataTable table =
                SearchOrderPrivate( sortBy, searchFilter, filterText, storeID, out howManyItems, parameterExtraFilter );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Returns every order that matches, with no paging and no count, for export.
        /// </summary>
        public IList<Order> ExportOrder(
            string sortBy,
            SearchFilter searchFilter,
            OrderCreateExtraFilter extraFilter,
            string storeID, 
            params DbParameter[] parameterExtraFilter )
        {
            string filterText = CreateExtraFilter( extraFilter );

            return ConvertTableToList( SearchOrderPrivate( sortBy, searchFilter, filterText, storeID, parameterExtraFilter ) );
        }

        /// <summary>
        /// Returns the sum of the stated money expression over the matching orders, using the same
        /// filter, flag and store pipeline as the searches. The filter parameters are added first
        /// and the store parameter last, matching the text. The scalar comes back as a string and
        /// is converted by ConvertUtilities.ToDecimal.
        /// </summary>
        public decimal SumOrder( SearchFilter searchFilter, OrderCreateExtraFilter extrafilter, string storeID )
        {
            ArrayList parameterList = new ArrayList();

            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();

            string filterText = CreateExtraFilter( extrafilter );
            string filterCommand = searchHelper.CreateCommandWithWhere( searchFilter, CreateSearchFieldName( searchFilter.FieldName ), filterText, parameterList );

            string sumSubTotal =
                DataAccess.ExecuteScalar(
                        "SELECT SUM(Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - GiftCertificate) FROM Orders " +
                        filterCommand +
                        CreateStoreFilter( storeID, parameterList ) +
                        ";",
                        DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            return ConvertUtilities.ToDecimal( sumSubTotal );
        }

        public IList<Order> GetOrdersByProcessedAndStatus( bool processed, string status )
        {
            // Finds orders by exact processed flag and exact status text, including the computed
            // Total column.
            string sqlCommand =
                "SELECT *, " + CreateTotalSql() + " FROM Orders WHERE Processed = @Processed AND Status = @Status;";

            DataTable table =
                DataAccess.ExecuteSelect( sqlCommand,
                    DataAccess.CreateParameterBool( processed ),
                    DataAccess.CreateParameterString( status ) );

            return ConvertTableToList( table );
        }

        public IList<Order> GetPaidOrdersByDateTime(
            DateTime? from, DateTime? to )
        {
            ArrayList parameterList = new ArrayList();
            // The PaymentComplete parameter is added first because its placeholder comes first;
            // the optional date parameters follow in from-then-to order.
            parameterList.Add( DataAccess.CreateParameterBool( true ) );

            DataTable table =
                DataAccess.ExecuteSelect( 
                    "SELECT *, " + CreateTotalSql() + 
                    " FROM Orders WHERE PaymentComplete = @PaymentComplete " +
                    CreateFromDateWithAnd( from, parameterList ) +
                    CreateToDateWithAnd( to, parameterList ) + "; ", 
                    DataAccess.ConvertArrayListToDbParameters(parameterList) );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Selects by the GenerateCondition rules and then converts rows 0 through limitCount of
        /// the result with the inclusive-end conversion. The primary key on OrderID requires the
        /// selected order IDs to be unique.
        /// </summary>
        public IList<Order> GetOrder( int startOrderID, int numberOfDays, int limitCount )
        {
            ArrayList parameterList = new ArrayList();

            DataTable table =
              DataAccess.ExecuteSelect( "SELECT *, " + 
                CreateTotalSql() + "FROM Orders " +
                GenerateCondition( startOrderID, numberOfDays, parameterList ),
                DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["OrderID"];
            table.PrimaryKey = keys;

            return ConvertTableToList( table, 0, limitCount );
        }

        public IList<Order> GetLastestOrder( int limitCount )
        {
            // limitCount is an int, so only its number text goes into the TOP clause. Rows come
            // newest first by OrderDate.
            string sqlCommand =
                "SELECT TOP " + limitCount.ToString() + " *, " +
                CreateTotalSql() + "FROM Orders ORDER BY OrderDate DESC";

            DataTable table = DataAccess.ExecuteSelect( sqlCommand );

            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["OrderID"];
            table.PrimaryKey = keys;

            return ConvertTableToList( table );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // "WHERE 0 = 1" returns no rows but keeps the column structure, which is all the
            // schema conversion reads.
            DataTable table =
                DataAccess.ExecuteSelect( "SELECT " + _allFieldNotEncryption + ", " + 
                  CreateTotalSql() + "FROM Orders WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public IList<TableSchemaItem> GetTableOrderHistorySchema()
        {
            // Schema for the order history view: ID, date, tracking number and the computed Total.
            DataTable table =
                DataAccess.ExecuteSelect( "SELECT OrderID, OrderDate, TrackingNumber, " +
                  CreateTotalSql() + "FROM Orders WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public string GetMaximumOrderID()
        {
            // Returns the highest OrderID as text, or "0" when the result is null or empty, for
            // example on an empty table.
            string orderID = DataAccess.ExecuteScalar( "SELECT max(orderid) FROM Orders" );

            if (!string.IsNullOrEmpty( orderID ))
                return orderID;
            else
                return "0";
        }

        /// <summary>
        /// Moves the next order number to startOrderID, but only when it is above the current
        /// maximum; otherwise nothing changes. How it works depends on the configured provider
        /// name, and providers other than the two handled here are left as they are.
        /// </summary>
        public void SetStartupOrderID( string startOrderID )
        {
            int maxOrderID = ConvertUtilities.ToInt32( GetMaximumOrderID().ToString() );
            int startID = ConvertUtilities.ToInt32( startOrderID );

            //Check to ensure that the starting number is bigger than the number in the database
            if(startID > maxOrderID)
            {            
                switch (DataAccessHelper.DbProviderName.ToLower())
                {                 
                    case "system.data.oledb":
                        using (DataTransactionScope dataTransaction = new DataTransactionScope())
                        {
                            // Inserts and deletes placeholder rows until the counter reaches one
                            // below the target. For example, with max 5 and start 8, rows 6 and 7
                            // are inserted and removed, so the next real order is expected to get
                            // 8. The loop assumes each placeholder takes the next number after
                            // maxOrderID.
                            while (maxOrderID < startID - 1)
                            {
                                InsertDummyData();

                                maxOrderID++;

                                DeleteDummyData( maxOrderID );
                                
                            }

                            // All placeholder inserts and deletes commit together, or none do if
                            // an exception skips Complete.
                            dataTransaction.Complete();
                        }
                        break;

                    case "system.data.sqlclient":                        
                        // SQL Server resets its identity seed directly instead of using
                        // placeholder rows.
                        SqlSetIdentity( startID );
                        break;                
                }
            }            
        }

        public string GetOrderIDByGatewayID( string gatewayOrderID )
        {
            // Finds the store's order ID for a payment gateway's order ID. Returns "0" when
            // nothing matches, and otherwise the OrderID of the first row returned; the query has
            // no ORDER BY.
            string sqlCommand =
                "SELECT *, " + CreateTotalSql() + "FROM Orders WHERE GatewayOrderID = @GatewayOrderID;";

            DataTable table =
                DataAccess.ExecuteSelect( sqlCommand, DataAccess.CreateParameterString( gatewayOrderID ) );

            if (table.Rows.Count == 0)
                return "0";
            else
                return table.Rows[0]["OrderID"].ToString();
        }

        private static string CreateExistListPlaceholders( string existList, ArrayList parameterList )
        {
            string placeholders = string.Empty;
            int index = 0;

            foreach (string item in existList.Split( ',' ))
            {
                string value = item.Trim();
                if (value.Length == 0)
                    continue;

                if (value.Length >= 2 && value.StartsWith( "'" ) && value.EndsWith( "'" ))
                    value = value.Substring( 1, value.Length - 2 ).Replace( "''", "'" );

                parameterList.Add( DataAccess.CreateParameterString( value ) );

                if (index > 0)
                    placeholders += ", ";
                // The index counts only items that were kept, so placeholder names stay in step
                // with the parameters just added.
                placeholders += "@QBTxnID" + index.ToString();
                index++;
            }

            return placeholders;
        }

        /// <summary>
        /// Selects the orders of one store by export flag, leaving out any whose QBTxnID is in
        /// existList. The flag and store parameters are added first, so the list parameters follow
        /// them in the same order as the text.
        /// </summary>
        public IList<Order> GetByIsQBExported( bool qbIsExported, string storeID, string existList )
        {
            string sqlCommand =
                "SELECT * FROM Orders WHERE IsQBExported = @IsQBExported AND StoreID = @storeID";

            ArrayList parameterList = new ArrayList();
            parameterList.Add( DataAccess.CreateParameterBool( qbIsExported ) );
            parameterList.Add( DataAccess.CreateParameterString( storeID ) );

            string placeholders = string.Empty;
            if (!string.IsNullOrEmpty ( existList ))
            {
                placeholders = CreateExistListPlaceholders( existList, parameterList );
            }

            // An empty list, or one made only of commas and spaces, gives no placeholders, so no
            // NOT IN clause is added and an empty IN list never reaches the SQL.
            if (placeholders.Length > 0)
            {
                sqlCommand += " AND QBTxnID NOT IN ( " + placeholders + "  ); ";
            }
            else
            {
                sqlCommand += ";";
            }

            DataTable table =
                DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Records the sync result for one order by setting its QBTxnID and export flag.
        /// </summary>
        public void UpdateQBData( string orderID, string qbTxnID, bool isQBExported )
        {
            string sqlCommand =
                "UPDATE Orders SET QBTxnID = @QBTxnID, IsQBExported = @IsQBExported WHERE OrderID = @OrderID;";

            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( qbTxnID ),
                DataAccess.CreateParameterBool( isQBExported ),
                DataAccess.CreateParameterString( orderID ) );

        }

        /// <summary>
        /// Clears QBTxnID to an empty string and sets the export flag to false on every order that
        /// carries the given ID, so those orders count as not exported again.
        /// </summary>
        public void SetDefaultQBData( string qbTxnID )
        {
            string sqlCommand =
                "UPDATE Orders SET QBTxnID = '', IsQBExported = @IsQBExported WHERE QBTxnID = @QBTxnID;";

            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterBool( false ),
                DataAccess.CreateParameterString( qbTxnID ) );
        }
    }
}
