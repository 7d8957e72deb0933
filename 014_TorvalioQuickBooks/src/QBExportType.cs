namespace Torvalio.QuickBooks
{
    /// <summary>
    /// The export steps whose results go into the QuickBooks log, stored by name.
    /// </summary>
    public enum QBExportType
    {
        CustomerAdd,
        CustomerModify,
        ProductAdd,
        ProductModify,
        OrderAdd
    }
}
