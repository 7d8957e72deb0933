using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// An item condition eBay offers for a category (for example "1000", "New").
    /// </summary>
    public class EBayProductCondition
    {
        private string _conditionID = string.Empty;
        private string _conditionName = string.Empty;

        public string ConditionID
        {
            get { return _conditionID; }
            set { _conditionID = value; }
        }

        public string ConditionName
        {
            get { return _conditionName; }
            set { _conditionName = value; }
        }
    }
}
