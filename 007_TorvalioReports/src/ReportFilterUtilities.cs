/*
 * Builds the label/value lists behind the report filter dropdowns and converts between those
 * values and the report enums. Each list item's value is an enum member's name, which is the
 * string the ConvertTo*Type methods parse back. The ConvertTo*Text methods go the other way: they
 * rebuild the same list and look up the item's label. GetOrderDateRange turns a chosen period into
 * a start and end DateTime. ResolveCustomPeriodType maps a user-entered range onto a preset
 * period, and RepositoryDisplayFormatter uses that result to format its output. No state is kept,
 * so every call builds a fresh collection.
 */
using System;
using System.Web.UI.WebControls;

namespace Torvalio.Reports
{
    public static class ReportFilterUtilities
    {
        /// <summary>
        /// The order of the Add calls is the order shown in the dropdown; Unknow is never added, so
        /// ConvertToPeriodText returns "No Parameter" for it.
        /// </summary>
        public static ListItemCollection GetPeriodList()
        {
            ListItemCollection listConditions = new ListItemCollection();
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Last month", PeriodType.LastMonth.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Last 30 days", PeriodType.Last30Days.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Last 7 days", PeriodType.Last7Days.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Yesterday", PeriodType.Yesterday.ToString() ) ); 
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Last 24 hours", PeriodType.Last24Hours.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Today", PeriodType.Today.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "This month", PeriodType.ThisMonth.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "This year", PeriodType.ThisYear.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Last 3 years", PeriodType.Last3Years.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Year to date", PeriodType.YearToDate.ToString() ) );
            listConditions.Add( new System.Web.UI.WebControls.ListItem( "Custom", PeriodType.Custom.ToString() ) );
            return listConditions;
        }

        public static ListItemCollection GetSaleReportList()
        {
            ListItemCollection listReports = new ListItemCollection();
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Order Total", SaleReportType.OrderTotals.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Average Order Total", SaleReportType.AverageOrderTotals.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Number of Orders", SaleReportType.NumberOfOrder.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Number of Items Sold", SaleReportType.NumberOfItemsSold.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Average Item Per Order", SaleReportType.AverageItemPerOrder.ToString()) );

            return listReports;
        }

        public static ListItemCollection GetBestSellingReportList()
        {
            ListItemCollection listReports = new ListItemCollection();
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Number Of Product", BestSellReportType.NumberOfProduct.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Product Total Price", BestSellReportType.ProductTotalPrice.ToString()) );

            return listReports;
        }

        public static ListItemCollection GetCustomerReportList()
        {
            ListItemCollection listReports = new ListItemCollection();
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Customer Registration", CustomerReportType.UserRegistration.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Top Buyer by Quantity", CustomerReportType.TopNumberOfProductBuyer.ToString()) );
            listReports.Add( new System.Web.UI.WebControls.ListItem( "Top Buyer by Price", CustomerReportType.TopProductTotalPriceBuyer.ToString() ) );

            return listReports;
        }

        /// <summary>
        /// The labels "10" and "25" are for display only; the item values are enum names such as
        /// "Ten", not numbers.
        /// </summary>
        public static ListItemCollection GetNumberOfItemsList()
        {
            ListItemCollection listItems = new ListItemCollection();
            listItems.Add( new System.Web.UI.WebControls.ListItem( "10", NumberOfItemType.Ten.ToString() ) );
            listItems.Add( new System.Web.UI.WebControls.ListItem( "25", NumberOfItemType.TwentyFive.ToString() ) );
            listItems.Add( new System.Web.UI.WebControls.ListItem( "All", NumberOfItemType.All.ToString() ) );

            return listItems;
        }

        /// <summary>
        /// Enum.IsDefined with a string matches member names exactly and case-sensitively, so
        /// "lastmonth" or a numeric string such as "1" yields Unknow. The null/empty test comes
        /// first because IsDefined throws on null.
        /// </summary>
        public static PeriodType ConvertToPeriodType( String period )
        {
            if ( !String.IsNullOrEmpty( period ) && Enum.IsDefined( typeof( PeriodType ), period ) )
                return (PeriodType) Enum.Parse( typeof( PeriodType ), period );
            return PeriodType.Unknow;
        }

        /// <summary>
        /// Uses the same exact-name check as ConvertToPeriodType; any other input gives Unknow.
        /// </summary>
        public static SaleReportType ConvertToSaleReportType( String saleReportType )
        {
            if ( !String.IsNullOrEmpty( saleReportType ) && Enum.IsDefined( typeof( SaleReportType ), saleReportType ) )
                return (SaleReportType) Enum.Parse( typeof( SaleReportType ), saleReportType );
            return SaleReportType.Unknow;
        }

        /// <summary>
        /// Uses the same exact-name check; any other input gives Unknow.
        /// </summary>
        public static BestSellReportType ConvertToBestSellReportType( String bestSellReportType )
        {
            if ( !String.IsNullOrEmpty( bestSellReportType ) && Enum.IsDefined( typeof( BestSellReportType ), bestSellReportType ) )
                return (BestSellReportType) Enum.Parse( typeof( BestSellReportType ), bestSellReportType );
            return BestSellReportType.Unknow;
        }

        /// <summary>
        /// Uses the same exact-name check; any other input gives Unknow.
        /// </summary>
        public static CustomerReportType ConvertToCustomerReportType( String customerReportType )
        {
            if ( !String.IsNullOrEmpty( customerReportType ) && Enum.IsDefined( typeof( CustomerReportType ), customerReportType ) )
                return (CustomerReportType) Enum.Parse( typeof( CustomerReportType ), customerReportType );
            return CustomerReportType.Unknow;
        }

        /// <summary>
        /// Uses the same exact-name check; any other input gives Unknow.
        /// </summary>
        public static NumberOfItemType ConvertToNumberOfItemType( String numberOfItemType )
        {
            if ( !String.IsNullOrEmpty( numberOfItemType ) && Enum.IsDefined( typeof( NumberOfItemType ), numberOfItemType ) )
                return (NumberOfItemType) Enum.Parse( typeof( NumberOfItemType ), numberOfItemType );
            return NumberOfItemType.Unknow;
        }

        /// <summary>
        /// Looks up the label by enum name in a freshly built list, so Last7Days gives "Last 7
        /// days". Unknow and any value missing from GetPeriodList give "No Parameter".
        /// </summary>
        public static String ConvertToPeriodText( PeriodType periodType )
        {
            ListItemCollection items = GetPeriodList();
            ListItem item = items.FindByValue( periodType.ToString() );
            if ( item == null )
                return "No Parameter";

            return item.Text.ToString();
        }

        /// <summary>
        /// Works like ConvertToPeriodText, but searches GetSaleReportList.
        /// </summary>
        public static String ConvertToSaleReportText( SaleReportType saleReportType )
        {
            ListItemCollection items = GetSaleReportList();
            ListItem item = items.FindByValue( saleReportType.ToString() );
            if ( item == null )
                return "No Parameter";

            return item.Text.ToString();
        }

        public static String ConvertToBestSellReportText( BestSellReportType bestSellReportType )
        {
            ListItemCollection items = GetBestSellingReportList();
            ListItem item = items.FindByValue( bestSellReportType.ToString() );
            if ( item == null )
                return "No Parameter";

            return item.Text.ToString();
        }

        public static String ConvertToCustomerReportText( CustomerReportType customerReportType )
        {
            ListItemCollection items = GetCustomerReportList();
            ListItem item = items.FindByValue( customerReportType.ToString() );
            if ( item == null )
                return "No Parameter";

            return item.Text.ToString();
        }


        /// <summary>
        /// Works like ConvertToPeriodText, but searches GetNumberOfItemsList; Ten gives "10".
        /// </summary>
        public static String ConvertToNumberOfItemText( NumberOfItemType numberOfItemType )
        {
            ListItemCollection items = GetNumberOfItemsList();
            ListItem item = items.FindByValue( numberOfItemType.ToString() );
            if ( item == null )
                return "No Parameter";

            return item.Text.ToString();
        }

        /// <summary>
        /// Sets both out parameters for every input. Some ranges start at midnight, while others
        /// keep the current time of day, as each branch shows.
        /// </summary>
        public static void GetOrderDateRange( PeriodType period,
            out DateTime startOrderDate, out DateTime endOrderDate )
        {
            // All branches compute from this one snapshot. The defaults below call DateTime.Now
            // again, so Custom, Unknow and any unmatched period return two near-current instants.
            DateTime now = DateTime.Now;

            startOrderDate = DateTime.Now;
            endOrderDate = DateTime.Now;

            if ( period == PeriodType.LastMonth )
            {
                // For month M, the start is midnight on day 1 of month M-1, and the end is
                // midnight on day 1 of M minus one day. That end is the last day of M-1 at 00:00,
                // not at the end of that day.
                DateTime firstDayOfMonth = new DateTime( now.Year, now.Month, 1 );

                startOrderDate = firstDayOfMonth.AddMonths( -1 );
                firstDayOfMonth = new DateTime( now.Year, now.Month, 1 );
                endOrderDate = firstDayOfMonth.AddDays( -1 );
            }
            else if ( period == PeriodType.Last30Days )
            {
                // Both ends keep the current time of day: now is 10:00, so the range runs from 30
                // days ago at 10:00 to yesterday at 10:00.
                startOrderDate = now.AddDays( -30 );
                endOrderDate = now.AddDays( -1 );
            }
            else if ( period == PeriodType.Last7Days )
            {
                // Same pattern with 7 days: from a week ago at the current time to yesterday at
                // the current time.
                startOrderDate = now.AddDays( -7 );
                endOrderDate = now.AddDays( -1 );
            }
            else if ( period == PeriodType.Yesterday )
            {
                // Start and end are the same instant, one day before now.
                startOrderDate = now.AddDays( -1 );
                endOrderDate = startOrderDate;
            }
            else if ( period == PeriodType.Last24Hours )
            {
                startOrderDate = now.AddHours( -24 );
                endOrderDate = now;
            }
            else if ( period == PeriodType.Today )
            {
                // Both ends are the current instant.
                startOrderDate = now;
                endOrderDate = now;
            }
            else if ( period == PeriodType.ThisMonth )
            {
                // The start is day 1 at 00:00. The end is one second before the next month begins,
                // so in a 30-day month it is day 30 at 23:59:59. AddMonths handles the move from
                // month 12 into the next year.
                startOrderDate = new DateTime( now.Year, now.Month, 1 );
                DateTime firstDayOfNextMonth = new DateTime( now.Year, now.Month, 1 );
                firstDayOfNextMonth = firstDayOfNextMonth.AddMonths( 1 );
                endOrderDate = firstDayOfNextMonth.AddSeconds( -1 );
            }
            else if ( period == PeriodType.ThisYear )
            {
                startOrderDate = new DateTime( now.Year, 1, 1 );
                // The end is 31 December at 00:00, not at 23:59:59.
                endOrderDate = new DateTime( now.Year, 12, 31 );
            }
            else if ( period == PeriodType.Last3Years )
            {
                DateTime firstDayOfYear = new DateTime( now.Year, 1, 1 );
                // In year Y the start is 1 January of Y-3, so the range runs through four calendar
                // years, Y-3 to Y.
                startOrderDate = firstDayOfYear.AddYears( -3 );
                endOrderDate = new DateTime( now.Year, 12, 31 );
            }
            else if ( period == PeriodType.YearToDate )
            {
                // Starts from 1 January of this year.
                startOrderDate = new DateTime( now.Year, 1, 1 );
                endOrderDate = now;
            }
        }

        /// <summary>
        /// Classifies a custom range by its whole-day length, for the display format chosen in
        /// RepositoryDisplayFormatter.
        /// </summary>
        public static PeriodType ResolveCustomPeriodType( DateTime startDate,
            DateTime endDate )
        {
            // TimeSpan.Days truncates toward zero. A 23-hour span gives 0, and 61 days 5 hours
            // gives 61.
            TimeSpan timeSpan = endDate - startDate;

            // A span of 61 days or more maps to ThisYear; exactly 60 days falls through to
            // ThisMonth.
            if ( timeSpan.Days > 60 )
                return PeriodType.ThisYear;
            // Any span under one full day maps to Today, including a slightly negative one. Spans
            // of minus one day or more reach ThisMonth.
            if ( timeSpan.Days == 0 )
                return PeriodType.Today;

            return PeriodType.ThisMonth;
        }


    }
}
