/*
 * Defines the selector enums used by the report builders. Every member has an explicit numeric
 * value, and each enum ends with an Unknow member numbered just after its last real choice.
 */
using Torvalio;
using System.Data.Common;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Reports
{
    #region Enums

    public enum BestSellReportType
    {
        NumberOfProduct = 0,
        ProductTotalPrice = 1,
        Unknow = 2
    }

    public enum CustomerReportType
    {
        UserRegistration = 0,
        TopNumberOfProductBuyer = 1,
        TopProductTotalPriceBuyer = 2,
        Unknow = 3
    }

    public enum NumberOfItemType
    {
        Ten = 0,
        TwentyFive = 1,
        All = 2,
        Unknow = 3
    }

    /// <summary>
    /// In the shipping report, only Last24Hours switches to the 24-hour date filter helpers. Every
    /// other value, including Custom and Unknow, takes the other date helpers.
    /// </summary>
    public enum PeriodType
    {
        Last30Days = 0,
        Last24Hours = 1,
        Today = 2,
        Yesterday = 3,
        Last7Days = 4,
        ThisMonth = 5,
        LastMonth = 6,
        ThisYear = 7,
        Last3Years = 8,
        YearToDate = 9,
        Custom = 10,
        Unknow = 11
    }

    public enum SaleReportType
    {
        OrderTotals = 0,
        AverageOrderTotals = 1,
        NumberOfOrder = 2,
        NumberOfItemsSold = 3,
        AverageItemPerOrder = 4,
        Unknow = 5
    }
    #endregion
}
