using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// What eBay allows or requires for listings in a category. ProductCondition holds
    /// the offered conditions when IsProductConditionEnabled.
    /// </summary>
    public class EBayCategoryFeature
    {
        private bool _isPayPalRequired = false;
        private bool _isProductVariationEnabled = false;
        private bool _isReturnPolicyEnabled = false;
        /// <summary>
        /// Zero until set. It is a double, unlike the decimal amounts on EBayOrder.
        /// </summary>
        private double _minimumReservePrice = 0;
        private bool _isProductConditionEnabled = false;
        /// <summary>
        /// Starts as an empty list, not null, so a category with no conditions gives nothing to
        /// enumerate. It is meant to hold entries only when IsProductConditionEnabled.
        /// </summary>
        private IList<EBayProductCondition> _productCondition = new List<EBayProductCondition>();

        public bool IsPayPalRequired
        {
            get { return _isPayPalRequired; }
            set { _isPayPalRequired = value; }
        }

        public bool IsProductVariationEnabled
        {
            get { return _isProductVariationEnabled; }
            set { _isProductVariationEnabled = value; }
        }

        public bool IsReturnPolicyEnabled
        {
            get { return _isReturnPolicyEnabled; }
            set { _isReturnPolicyEnabled = value; }
        }

        public double MinimumReservePrice
        {
            get { return _minimumReservePrice; }
            set { _minimumReservePrice = value; }
        }

        public bool IsProductConditionEnabled
        {
            get { return _isProductConditionEnabled; }
            set { _isProductConditionEnabled = value; }
        }

        public IList<EBayProductCondition> ProductCondition
        {
            get { return _productCondition; }
            set { _productCondition = value; }
        }
    }
}
