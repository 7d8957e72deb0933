/*
 * Decides whether a shipping address falls inside a zone group made of zone items. IsAddressMatch
 * walks the items and succeeds as soon as one item matches on country, state and zip together.
 * ZoneItem loads those items from the repository on first use and then caches them. A blank field
 * on an item matches anything, so an item with only a country covers that whole country.
 * NullShippingZoneGroup is one shared instance whose IsNull returns true, for callers that need a
 * group object with no real group behind it.
 */
using System;
using System.Text.RegularExpressions;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Shipping
{
    public class ShippingZoneGroup
    {
        private string _zoneGroupID = "0";
        private string _zoneName = string.Empty;
        private IEntityList<ShippingZoneItem> _zoneItem;
        #region Private

        private bool IsCountryExisting( ShippingZoneItem item, string country )
        {
            // Country and state codes compare exactly, so a difference in case means no match.
            if (!String.IsNullOrEmpty(item.CountryCode) )
                return item.CountryCode == country;
            return true;
        }

        private bool IsStateExisting( ShippingZoneItem item, string state )
        {
            if (!String.IsNullOrEmpty(item.StateCode) )
                return item.StateCode == state;
            return true;
        }

        private bool IsZipCodeExisting( ShippingZoneItem item, string zipCode )
        {
            if ( !String.IsNullOrEmpty( item.ZipCode ) )
            {
                // A zip pattern of "9*" becomes the anchored regex ^9.*$, which matches "90210"
                // but not "19021". Both the pattern and the address zip are trimmed and lowercased
                // first.
                string regexString = item.ZipCode.Trim().ToLower().Replace( "*", ".*" );
                Regex stateRegEx = new Regex( '^' + regexString + '$' );
                return stateRegEx.IsMatch( zipCode.Trim().ToLower() );
            }
            return true;
        }
        #endregion

        #region Public

        public static ShippingZoneGroup Null
        {
            get { return NullShippingZoneGroup.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ZoneGroupID
        {
            get { return _zoneGroupID; }
            set { _zoneGroupID = value; }
        }

        public string ZoneName
        {
            get { return _zoneName; }
            set { _zoneName = value; }
        }

        public IEntityList<ShippingZoneItem> ZoneItem
        {
            get
            {
                // Items are fetched once per instance, so changing ZoneGroupID afterwards does not
                // reload them.
                if ( _zoneItem == null )
                    _zoneItem = new EntityList<ShippingZoneItem>( DataAccessContext.ShippingZoneGroupRepository.GetShippingZoneItemByZoneGroupID( ZoneGroupID ) );
                        return _zoneItem;
            }
        }

        public bool IsAddressMatch( ShippingAddress shippingAddress )
        {
            foreach ( ShippingZoneItem item in ZoneItem )
            {
                if ( IsCountryExisting( item, shippingAddress.Country ) &&
                     IsStateExisting( item, shippingAddress.State ) &&
                     IsZipCodeExisting( item, shippingAddress.Zip ) )
                     return true;
            }
            // A group with no items matches no address.
            return false;
        }
        #endregion
    }

    public class NullShippingZoneGroup : ShippingZoneGroup
    {
        private static ShippingZoneGroup _instance = new NullShippingZoneGroup();

        private NullShippingZoneGroup()
        {
        }


        public static ShippingZoneGroup Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
