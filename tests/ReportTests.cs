using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Reports;
using Torvalio.Reports.Exporters;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Report rows in 2020, away from the other tests' rows (dated today), under IDs 90001-90099
    /// and culture 7. Paid, processed orders (total = subtotal + tax + shipping + handling - coupon
    /// - gift certificate):
    ///   90001 10 Jan 09:30, ann, 100 (100 + 8 + 5 + 2 - 10 - 5), Card/Ground, P1 x2 @40, P2 x1 @20
    ///   90002 10 Jan 14:10, bob, 140 (40 + 100 shipping), Card/Air, P1 x1 @40
    ///   90003  3 Feb 11:20, ann, 30, Cheque/Ground, P2 x5 @6
    /// and 90004 (3 Feb, bob, cancelled, P1 x9), which no report counts. 90005 (31 Dec 2019 09:40,
    /// dan, 10, P2 x1) and dan's registration fall in the same hour of another day as 90001 and ann's.
    /// </summary>
    public class ReportData
    {
        private static readonly DateTime Jan10 = new DateTime( 2020, 1, 10 );
        private static readonly DateTime Feb3 = new DateTime( 2020, 2, 3 );
        private static readonly DateTime Dec31 = new DateTime( 2019, 12, 31 );

        private static void Run( string sql, params object[] values )
        {
            // Parameters are built without names, so values must come in the order the SQL lists
            // its placeholders; anything that is not a DateTime, numbers included, goes in as a
            // string.
            DataAccess.ExecuteNonQuery( sql, values.Select( v => v is DateTime ?
                DataAccess.CreateParameterDateTime( (DateTime)v ) :
                DataAccess.CreateParameterString( Convert.ToString( v ) ) ).ToArray() );
        }

        public ReportData()
        {
            // The instance is not kept; only what its constructor does matters here.
            new TorvalioCartWebServices();
            // The low-stock bound these rows are made for (the schema's; storefront tests set their own).
            Storefront.SetConfigs( "OutOfStockValue", "2" );
            string[] keys = { "Orders.OrderID", "OrderItem.OrderID", "Customer.CustomerID", "Product.ProductID",
                "ProductLocale.ProductID", "ProductPrice.ProductID", "ProductStock.ProductID",
                "OptionItem.OptionItemID", "OptionItemLocale.OptionItemID", "OptionCombination.ProductOptionItemID" };
            // The table name is the part of the key before the dot. Deleting the ID range first
            // lets the fixture run again on the same database.
            foreach ( string key in keys )
                Run( "DELETE FROM " + key.Split( '.' )[ 0 ] + " WHERE " + key + " BETWEEN 90001 AND 90099" );
            // Clears every search row dated before 2021, which includes all the rows written
            // below; rows dated today are kept.
            Run( "DELETE FROM SearchLog WHERE SearchDate < @Date", new DateTime( 2021, 1, 1 ) );

            string customer = "INSERT INTO Customer ( CustomerID, UserName, RegisterDate, WholesaleLevel ) VALUES ( @ID, @UserName, @RegisterDate, 0 )";
            Run( customer, 90001, "ann", Jan10.AddHours( 9.25 ) );
            Run( customer, 90002, "bob", Jan10.AddHours( 14.5 ) );
            Run( customer, 90003, "cat", Feb3.AddHours( 11 ) );
            Run( customer, 90004, "dan", Dec31.AddHours( 9.5 ) );

            string order = "INSERT INTO Orders ( OrderID, CustomerID, OrderDate, Subtotal, Tax, ShippingCost, HandlingFee, " +
                "CouponDiscount, GiftCertificate, PaymentMethod, ShippingMethod, StoreID, PaymentComplete, Processed, Cancelled ) " +
                "VALUES ( @ID, @CustomerID, @OrderDate, @Subtotal, @Tax, @Shipping, @Handling, @Coupon, @Gift, @Payment, @ShippingMethod, 1, 1, 1, @Cancelled )";
            Run( order, 90001, 90001, Jan10.AddHours( 9.5 ), 100, 8, 5, 2, 10, 5, "Card", "Ground", 0 );
            Run( order, 90002, 90002, Jan10.AddHours( 14 ).AddMinutes( 10 ), 40, 0, 100, 0, 0, 0, "Card", "Air", 0 );
            Run( order, 90003, 90001, Feb3.AddHours( 11 ).AddMinutes( 20 ), 30, 0, 0, 0, 0, 0, "Cheque", "Ground", 0 );
            // This order is cancelled (last value 1); its 999 subtotal and 9 units would show in
            // any report that counted it.
            Run( order, 90004, 90002, Feb3.AddHours( 12 ), 999, 0, 0, 0, 0, 0, "Cheque", "Air", 1 );
            Run( order, 90005, 90004, Dec31.AddHours( 9 ).AddMinutes( 40 ), 10, 0, 0, 0, 0, 0, "Card", "Ground", 0 );

            string item = "INSERT INTO OrderItem ( OrderID, ProductID, Quantity, UnitPrice ) VALUES ( @OrderID, @ProductID, @Quantity, @UnitPrice )";
            Run( item, 90001, 90001, 2, 40 );
            Run( item, 90001, 90002, 1, 20 );
            Run( item, 90002, 90001, 1, 40 );
            Run( item, 90003, 90002, 5, 6 );
            Run( item, 90004, 90001, 9, 40 );
            Run( item, 90005, 90002, 1, 10 );

            // P1 and P2 keep stock; P3 does not use inventory. P2's stock is for its "Red" option.
            string product = "INSERT INTO Product ( ProductID, Sku, UseInventory ) VALUES ( @ID, @Sku, @UseInventory )";
            string locale = "INSERT INTO ProductLocale ( ProductID, CultureID, Name ) VALUES ( @ID, 7, @Name )";
            string stock = "INSERT INTO ProductStock ( ProductID, OptionCombinationID, Stock, StockEnabled ) VALUES ( @ID, @Option, @Stock, 1 )";
            Run( product, 90001, "SKU-1", 1 );
            Run( product, 90002, "SKU-2", 1 );
            Run( product, 90003, "SKU-3", 0 );
            foreach ( int id in new[] { 90001, 90002, 90003 } )
            {
                Run( locale, id, "Product " + id );
                // Prices come out as 11, 12 and 13 for P1, P2 and P3.
                Run( "INSERT INTO ProductPrice ( ProductID, StoreID, Price ) VALUES ( @ID, 1, @Price )", id, id - 89990 );
            }
            // Option 0 is used for stock with no option.
            Run( stock, 90001, 0, 10 );
            // 90005 here is an option combination, not order 90005; the OptionCombination row
            // below ties it to option item 90011, named "Red" in culture 7.
            Run( stock, 90002, 90005, 2 );
            Run( stock, 90003, 0, 0 );
            Run( "INSERT INTO OptionItem ( OptionItemID ) VALUES ( 90011 )" );
            Run( "INSERT INTO OptionItemLocale ( OptionItemID, CultureID, Name ) VALUES ( 90011, 7, 'Red' )" );
            Run( "INSERT INTO OptionCombination ( ProductOptionItemID, OptionCombinationID ) VALUES ( 90011, 90005 )" );

            // shoes: 2 found and 1 not found in range, 1 found before it; hat: 1 found, 1 not found.
            SearchLogAccess.Create( "shoes", new DateTime( 2019, 12, 31, 23, 0, 0 ), true );
            SearchLogAccess.Create( "shoes", Jan10, true );
            SearchLogAccess.Create( "shoes", Jan10.AddDays( 1 ), true );
            SearchLogAccess.Create( "shoes", Feb3, false );
            SearchLogAccess.Create( "hat", Feb3, false );
            SearchLogAccess.Create( "hat", Feb3.AddDays( 1 ), true );
        }
    }

    public class ReportTests : IClassFixture<ReportData>, IDisposable
    {
        private static readonly DateTime From = new DateTime( 2020, 1, 1 );
        private static readonly DateTime To = new DateTime( 2020, 2, 29 );
        private static readonly DateTime Jan10 = new DateTime( 2020, 1, 10 );
        private readonly string _folder;
        private string _message, _message1, _linkText;

        public ReportTests()
        {
            // A new folder per test instance keeps the exports of different tests apart. The
            // trailing separator is needed because paths below are joined by plain concatenation.
            _folder = Path.Combine( Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString( "N" ) ) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory( _folder + "Export" );
        }

        public void Dispose()
        {
            // The delete is recursive, so exported files go too.
            Directory.Delete( _folder, true );
        }

        /// <summary>
        /// Each row as "a|b|c": numbers to two places at most, dates as yyyy-MM-dd.
        /// </summary>
        private static string[] Text( DataTable table, params string[] columns )
        {
            // Numbers go through decimal and "0.##" in the invariant culture, so 100.0000 reads
            // "100" and 66.6667 reads "66.67" whatever type the column has.
            return table.Rows.Cast<DataRow>().Select( row => string.Join( "|", columns.Select( c =>
                row[ c ] is DateTime ? ( (DateTime)row[ c ] ).ToString( "yyyy-MM-dd" ) :
                row[ c ] is string ? (string)row[ c ] :
                Convert.ToDecimal( row[ c ] ).ToString( "0.##", CultureInfo.InvariantCulture ) ) ) ).ToArray();
        }

        /// <summary>
        /// The exported file's lines, after checking that the link names it under the Export folder.
        /// </summary>
        private string[] Lines( string link, string fileName )
        {
            // The link is relative and points at the Export folder.
            Assert.Equal( "../DownloadFile.aspx?FilePath=../Export/" + fileName, link );
            Assert.Equal( fileName, _linkText );
            return File.ReadAllLines( _folder + "Export/" + fileName );
        }

        [Fact]
        public void SalesArePerHourDayAndMonthAndExportedWithATotalsRow()
        {
            SaleReportBuilder builder = new SaleReportBuilder();
            int total;
            // 9:00 holds only 90001, 100 from 3 units; 14:00 holds only 90002, 140 from 1 unit.
            DataTable hours = builder.GetReportData( "Period ASC", PeriodType.Today, Jan10, Jan10, 0, 9, "0", out total );
            Assert.Equal( new[] { "9|100|1|100|3|3", "14|140|1|140|1|1" },
                Text( hours, "Period", "Total", "NumberOfOrder", "Average", "Quantity", "AvgQuantity" ) );
            // The range ends at 12:00, so 90002 at 14:10 is left out.
            DataTable lastHours = builder.GetReportData( "", PeriodType.Last24Hours, Jan10.AddHours( 9 ), Jan10.AddHours( 12 ), 0, 9, "0", out total );
            Assert.Equal( new[] { "9|100" }, Text( lastHours, "Period", "Total" ) );
            // The same hour on two days is two rows.
            lastHours = builder.GetReportData( "", PeriodType.Last24Hours, Jan10.AddDays( -10 ), Jan10.AddHours( 12 ), 0, 9, "0", out total );
            Assert.Equal( new[] { "2019-12-31|9|10", "2020-01-10|9|100" }, Text( lastHours, "OrderDate", "Period", "Total" ) );

            // Jan 10 and Feb 3 have orders, so total is 2. The table holds only Feb 3, the first
            // row under DESC, with 90003's 30 over 5 units.
            DataTable days = builder.GetReportData( "Period DESC", PeriodType.Custom, From, To, 0, 0, "1", out total );
            Assert.Equal( 2, total );
            Assert.Equal( new[] { "2020-02-03|30|1|5" }, Text( days, "Period", "Total", "NumberOfOrder", "Quantity" ) );

            // January is 100 + 140 = 240 over 2 orders, with 4 units (3 + 1), tax 8 and shipping 5
            // + 100 = 105. Order 90004's 999 and 9 units are absent because it is cancelled.
            DataTable months = builder.GetReportData( "Period ASC", PeriodType.ThisYear, From, new DateTime( 2020, 12, 31 ), 0, 9, "0", out total );
            Assert.Equal( new[] { "January 2020|240|2|120|4|2|8|105", "February 2020|30|1|30|5|5|0|0" },
                Text( months, "Period", "Total", "NumberOfOrder", "Average", "Quantity", "AvgQuantity", "TotalTax", "TotalShippingCost" ) );

            string link = new SaleReportExporter( "$" ).ExportSellReportData( PeriodType.Custom, _folder, From, To, "0",
                out _message, out _message1, out _linkText );
            // Dates in file names are month_day_year without zero padding.
            string[] lines = Lines( link, "SaleReport_from_1_1_2020_to_2_29_2020.csv" );
            Assert.Equal( 4, lines.Length );
            Assert.StartsWith( "\"Date/Time\"", lines[ 0 ] );
            // The totals row is 100 + 140 + 30 = 270 over 3 orders, an average of 90, and 3 + 1 +
            // 5 = 9 units, 3 per order. The currency sign is stripped and numbers are cut to two
            // places before comparing.
            Assert.Equal( "\"Total\",270,3,90,9,3", string.Join( ",", lines[ 3 ].Replace( "$", "" ).Split( ',' ).Select( v =>
                v.StartsWith( "\"" ) ? v : Decimal.Parse( v, CultureInfo.InvariantCulture ).ToString( "0.##", CultureInfo.InvariantCulture ) ) ) );
        }

        [Fact]
        public void BestSellersRankByQuantityAndByAmount()
        {
            BestSellingReportBuilder builder = new BestSellingReportBuilder();
            int total;
            DataTable byQuantity = builder.GetBestSellingReportData( "ProductQuantity DESC", "7", PeriodType.Custom,
                BestSellReportType.NumberOfProduct, "10", "1", From, To, 0, 9, out total );
            // P2 sold 1 + 5 = 6 units for 20 + 30 = 50, and P1 sold 2 + 1 = 3 units for 80 + 40 =
            // 120. Order 90005 (2019) and the cancelled 90004 are left out.
            Assert.Equal( new[] { "Product 90002|SKU-2|6|50|12", "Product 90001|SKU-1|3|120|11" },
                Text( byQuantity, "Name", "Sku", "ProductQuantity", "ProductPrice", "Price" ) );
            DataTable topByAmount = builder.GetBestSellingReportData( "ProductPrice DESC", "7", PeriodType.Custom,
                BestSellReportType.ProductTotalPrice, "1", "1", From, To );
            // By amount, P1's 120 is the top one, although P2 sold more units.
            Assert.Equal( new[] { "Product 90001|120" }, Text( topByAmount, "Name", "ProductPrice" ) );

            string link = new BestSellerReportExporter( "$", "7" ).ExportBestSellerReportData( BestSellReportType.NumberOfProduct,
                PeriodType.Custom, "10", _folder, "1", From, To, out _message, out _message1, out _linkText );
            // The file has a header plus one tab-separated line per product, with prices at four
            // decimals.
            string[] lines = Lines( link, "BestSelling_Top10_NumberOfProduct Report_from_1_1_2020_to_2_29_2020.csv" );
            Assert.Equal( 3, lines.Length );
            Assert.Contains( "Product 90002\tSKU-2\t$50.0000\t6\t$12.0000", lines );
        }

        [Fact]
        public void CustomerRegistrationsPerPeriodAndTopCustomers()
        {
            CustomerReportBuilder builder = new CustomerReportBuilder();
            int total;
            // Per day, ann and bob registered on Jan 10 and cat on Feb 3; dan registered in 2019.
            Assert.Equal( new[] { "2020-01-10|2", "2020-02-03|1" }, Text( builder.GetCustomerReportData(
                "RegisterPeriod ASC", PeriodType.Custom, From, To, 0, 9, out total ), "RegisterPeriod", "RegisterCustomer" ) );
            // February comes before January under DESC, so months sort by date, not by their names
            // as text.
            Assert.Equal( new[] { "February 2020|1", "January 2020|2" }, Text( builder.GetCustomerReportData(
                "RegisterPeriod DESC", PeriodType.ThisYear, From, To, 0, 9, out total ), "RegisterPeriod", "RegisterCustomer" ) );
            // Hours sort as numbers, so 14 comes before 9 under DESC.
            Assert.Equal( new[] { "14|1", "9|1" }, Text( builder.GetCustomerReportData(
                "RegisterPeriod DESC", PeriodType.Today, Jan10, Jan10, 0, 9, out total ), "RegisterPeriod", "RegisterCustomer" ) );
            // dan's 09:30 and ann's 09:15 registrations share hour 9 on different days; bob's
            // 14:30 is past 12:00.
            Assert.Equal( new[] { "2019-12-31|9|1", "2020-01-10|9|1" }, Text( builder.GetCustomerReportData(
                "", PeriodType.Last24Hours, Jan10.AddDays( -10 ), Jan10.AddHours( 12 ), 0, 9, out total ), "RegisterDate", "RegisterPeriod", "RegisterCustomer" ) );
            // ann has orders 90001 and 90003: 100 + 30 = 130, an average of 65. bob's cancelled
            // 90004 does not count, which leaves him one order.
            Assert.Equal( new[] { "ann|2|130|65" }, Text( builder.GetTopCustomerReportData( "NumberOfOrder DESC", PeriodType.Custom,
                CustomerReportType.TopNumberOfProductBuyer, "1", From, To, 0, 9, out total ), "UserName", "NumberOfOrder", "Total", "Average" ) );

            CustomerReportExporter exporter = new CustomerReportExporter();
            string link = exporter.ExportCustomerReportData( CustomerReportType.UserRegistration, PeriodType.Custom, _folder, From, To,
                out _message, out _message1, out _linkText );
            string[] lines = Lines( link, "Custom Report_from_1_1_2020_to_2_29_2020.csv" );
            // The file has a header, two day rows, then a totals row of 3.
            Assert.Equal( new[] { "\"Date/Time\",\"Register Customer\"", "\"Total\",3" }, new[] { lines[ 0 ], lines[ 3 ] } );
            link = exporter.ExportCustomerReportData( CustomerReportType.TopProductTotalPriceBuyer, PeriodType.Custom, "10", _folder, From, To,
                out _message, out _message1, out _linkText );
            lines = Lines( link, "Customer_Top10_ProductTotalPriceBuyer Report_from_1_1_2020_to_2_29_2020.csv" );
            // bob's 140 ranks above ann's 130, and dan's order falls in 2019.
            Assert.Equal( new[] { "bob", "ann" }, lines.Skip( 1 ).Select( l => l.Split( ',' )[ 0 ] ) );
        }

        [Fact]
        public void PaymentMethodShare()
        {
            int total;
            // Card is 90001 and 90002, and Cheque is only 90003 because 90004 is cancelled. 2 of 3
            // gives 66.67 % and 1 of 3 gives 33.33 %.
            Assert.Equal( new[] { "Card|2|66.67", "Cheque|1|33.33" }, Text( new PaymentReportBuilder().GetPaymentReportData(
                "Percentage DESC", PeriodType.Custom, From, To, 0, 9, out total ), "PaymentMethod", "SumPaymentMethod", "Percentage" ) );
            // A column with no direction sorts ascending.
            Assert.Equal( new[] { "Cheque|1", "Card|2" }, Text( new PaymentReportBuilder().GetPaymentReportData(
                "SumPaymentMethod", PeriodType.Custom, From, To, 0, 9, out total ), "PaymentMethod", "SumPaymentMethod" ) );

            string link = new PaymentReportExporter().ExportPaymentReportData( PeriodType.Custom, _folder, From, To,
                out _message, out _message1, out _linkText );
            string[] lines = Lines( link, "PaymentReport_from_1_1_2020_to_2_29_2020.csv" );
            // The file has a header plus Card and Cheque, with percentages written to five
            // decimals and a " %" suffix.
            Assert.Equal( 3, lines.Length );
            Assert.Contains( "Cheque,1,33.33333 %", lines );
        }

        [Fact]
        public void ShippingMethodShare()
        {
            int total;
            // Air is only 90002 once the cancelled 90004 is dropped; Ground is 90001 and 90003.
            Assert.Equal( new[] { "Air|1|33.33", "Ground|2|66.67" }, Text( new ShippingReportBuilder().GetShippingReportData(
                "SumShippingMethod ASC", PeriodType.Custom, From, To, 0, 9, out total ), "ShippingMethod", "SumShippingMethod", "Percentage" ) );
            // "Percentage" without a direction sorts ascending, so Air's 33.33 comes first.
            Assert.Equal( new[] { "Air|1|33.33", "Ground|2|66.67" }, Text( new ShippingReportBuilder().GetShippingReportData(
                "Percentage", PeriodType.Custom, From, To, 0, 9, out total ), "ShippingMethod", "SumShippingMethod", "Percentage" ) );

            string link = new ShippingReportExporter().ExportShippingReportData( PeriodType.Custom, _folder, From, To,
                out _message, out _message1, out _linkText );
            string[] lines = Lines( link, "ShippingReport_from_1_1_2020_to_2_29_2020.csv" );
            Assert.Equal( 3, lines.Length );
            Assert.Contains( "Ground,2,66.66667 %", lines );
        }

        [Fact]
        public void SearchKeywordsFromTheSearchLog()
        {
            int total;
            // In range, shoes has Jan 10 and Jan 11 found and Feb 3 not found, so 2 of 3 gives
            // 66.67 %. Its 31 Dec 23:00 search falls before From. hat is 1 of 2, or 50 %.
            Assert.Equal( new[] { "shoes|2|1|3|66.67", "hat|1|1|2|50" }, Text( new SearchReportBuilder().GetSearchReportData(
                "Total DESC", "All", PeriodType.Custom, From, To, 0, 9, out total ), "Keyword", "Found", "NotFound", "Total", "Percentage" ) );

            string link = new SearchReportExporter().ExportSearchReportData( PeriodType.Custom, "1", _folder, From, To,
                out _message, out _message1, out _linkText );
            string[] lines = Lines( link, "Search_Top1_Report_1_1_2020_to_2_29_2020.csv" );
            // With a top of 1, only shoes, the largest total, is exported, with five decimals and
            // a " %" suffix.
            Assert.Equal( new[] { "\"Keyword\",\"Found\",\"Not Found\",\"Total\",\"Percentage\"", "shoes,2,1,3,66.66667 %" }, lines );
        }

        [Fact]
        public void StockAllAndLowArePaged()
        {
            StockReportBuilder builder = new StockReportBuilder();
            int total;
            // Total is 2 because P3, which does not use inventory, is left out of the stock
            // report.
            Assert.Equal( new[] { "90002|Product 90002|2|Red" }, Text( builder.GetAllStockReport( "7", 1, 1, out total ), "ProductID", "Name", "Stock", "Option" ) );
            Assert.Equal( 2, total );
            // Only P2 is low: its stock of 2 equals the bound of 2 and P1 holds 10. P3's 0 is not
            // counted because P3 does not use inventory.
            Assert.Equal( new[] { "90002|2" }, Text( builder.GetLowStockReport( "7", 0, 9, out total ), "ProductID", "Stock" ) );

            StockReportExporter exporter = new StockReportExporter();
            string date = DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Year;
            string link = exporter.ExportAllStockReportData( _folder, "Stock DESC", "7", out _message, out _message1, out _linkText );
            // Stock DESC puts P1's 10 ahead of P2's 2. P1 has no option, so that column is empty.
            Assert.Equal( new[] { "90001,Product 90001,SKU-1,,10", "90002,Product 90002,SKU-2,Red,2" },
                Lines( link, "StockReport_All_" + date + ".csv" ).Skip( 1 ) );
            link = exporter.ExportLowStockReportData( _folder, "", "7", out _message, out _message1, out _linkText );
            // The file has a header plus P2.
            Assert.Equal( 2, Lines( link, "StockReport_Low_" + date + ".csv" ).Length );
        }

        [Fact]
        public void PeriodListsAndRanges()
        {
            Assert.Equal( 11, ReportFilterUtilities.GetPeriodList().Count );
            Assert.Equal( PeriodType.Last7Days, ReportFilterUtilities.ConvertToPeriodType( "Last7Days" ) );
            Assert.Equal( "Top Buyer by Price", ReportFilterUtilities.ConvertToCustomerReportText( CustomerReportType.TopProductTotalPriceBuyer ) );

            DateTime start, end;
            DateTime month = new DateTime( DateTime.Now.Year, DateTime.Now.Month, 1 );
            ReportFilterUtilities.GetOrderDateRange( PeriodType.ThisMonth, out start, out end );
            // ThisMonth ends one second before the next month starts, while LastMonth ends at
            // midnight at the start of its last day.
            Assert.Equal( new[] { month, month.AddMonths( 1 ).AddSeconds( -1 ) }, new[] { start, end } );
            ReportFilterUtilities.GetOrderDateRange( PeriodType.LastMonth, out start, out end );
            Assert.Equal( new[] { month.AddMonths( -1 ), month.AddDays( -1 ) }, new[] { start, end } );
            ReportFilterUtilities.GetOrderDateRange( PeriodType.YearToDate, out start, out end );
            Assert.Equal( new DateTime( DateTime.Now.Year, 1, 1 ), start );

            // A span of 60 days still resolves to ThisMonth; one more day makes it ThisYear.
            Assert.Equal( PeriodType.Today, ReportFilterUtilities.ResolveCustomPeriodType( Jan10, Jan10.AddHours( 23 ) ) );
            Assert.Equal( PeriodType.ThisMonth, ReportFilterUtilities.ResolveCustomPeriodType( Jan10, Jan10.AddDays( 60 ) ) );
            Assert.Equal( PeriodType.ThisYear, ReportFilterUtilities.ResolveCustomPeriodType( Jan10, Jan10.AddDays( 61 ) ) );
        }

        [Fact]
        public void APeriodWithNoDataGivesEmptyReportsAndNoFiles()
        {
            // March 2018 comes before every fixture row.
            DateTime from = new DateTime( 2018, 3, 1 );
            DateTime to = new DateTime( 2018, 3, 31 );
            int total;
            Assert.Equal( 0, new SaleReportBuilder().GetReportData( "", PeriodType.Custom, from, to, 0, 9, "0", out total ).Rows.Count );
            Assert.Equal( 0, new BestSellingReportBuilder().GetBestSellingReportData( "", "7", PeriodType.Custom,
                BestSellReportType.NumberOfProduct, "10", "1", from, to ).Rows.Count );
            Assert.Equal( 0, new CustomerReportBuilder().GetCustomerReportData( PeriodType.Custom, from, to ).Rows.Count );
            Assert.Equal( 0, new SearchReportBuilder().GetSearchReportData( "", "All", PeriodType.Custom, from, to ).Rows.Count );

            string[] links =
            {
                new SaleReportExporter( "$" ).ExportSellReportData( PeriodType.Custom, _folder, from, to, "0", out _message, out _message1, out _linkText ),
                new CustomerReportExporter().ExportCustomerReportData( CustomerReportType.TopNumberOfProductBuyer, PeriodType.Custom, "10",
                    _folder, from, to, out _message, out _message1, out _linkText ),
                new PaymentReportExporter().ExportPaymentReportData( PeriodType.Custom, _folder, from, to, out _message, out _message1, out _linkText ),
                new ShippingReportExporter().ExportShippingReportData( PeriodType.Custom, _folder, from, to, out _message, out _message1, out _linkText ),
                new SearchReportExporter().ExportSearchReportData( PeriodType.Custom, "All", _folder, from, to, out _message, out _message1, out _linkText ),
            };
            Assert.Equal( new[] { "", "", "", "", "" }, links );
            // All exporters share _message, so this checks only the last one, the search exporter.
            Assert.Equal( "No data to export.", _message );
            // Empty links and no file in Export show that an empty report writes nothing.
            Assert.Empty( Directory.GetFiles( _folder + "Export" ) );
        }
    }
}
