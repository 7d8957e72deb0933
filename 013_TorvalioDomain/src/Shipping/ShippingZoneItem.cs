/*
 * Holds one rule of a shipping zone group: a country code, a state code and a zip pattern, each
 * empty by default. ShippingZoneGroup treats an empty field as matching anything and a "*" in
 * ZipCode as any run of characters. As a result, a new item with nothing set matches every
 * address. NullShippingZoneItem is one shared instance whose IsNull returns true.
 */
using System;

namespace Torvalio.Domain.Shipping
{
    public class ShippingZoneItem
    {
        private string _zoneItemID = "0";
        private string _zoneGroupID = "0";
        private string _countryCode = String.Empty;
        private string _stateCode = String.Empty;
        private string _zipCode = String.Empty;

        public static ShippingZoneItem Null
        {
            get { return NullShippingZoneItem.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ZoneItemID
        {
            get { return _zoneItemID; }
            set { _zoneItemID = value; }
        }

        public string ZoneGroupID
        {
            get { return _zoneGroupID; }
            set { _zoneGroupID = value; }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }

        public string StateCode
        {
            get { return _stateCode; }
            set { _stateCode = value; }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; }
        }
    }

    public class NullShippingZoneItem : ShippingZoneItem
    {
        /// <summary>
        /// Created once when the class is first used; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static ShippingZoneItem _instance = new NullShippingZoneItem();

        private NullShippingZoneItem()
        {
        }


        public static ShippingZoneItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
