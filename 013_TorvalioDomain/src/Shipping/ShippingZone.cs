/*
 * Links a zone group to a shipping option by their string IDs. Both IDs default to "0", and the
 * one-argument constructor sets only the zone group.
 */
using System.Data.SqlClient;

namespace Torvalio.Domain.Shipping
{
   public class ShippingZone
   {
       private string _zoneGroupID = "0";
       private string _shippingID = "0";

       public ShippingZone()
       {
       }

       public ShippingZone( string zoneGroupID )
       {
           _zoneGroupID = zoneGroupID;
       }

       #region PublicProperties

       public string ZoneGroupID
       {
           get { return _zoneGroupID; }
           set { _zoneGroupID = value; }
       }

       public string ShippingID
       {
           get { return _shippingID; }
           set { _shippingID = value; }
       }
       #endregion
   }
}
