/*
 * Declares storage for shipping options and their per-culture locale rows. Reads take a Culture,
 * which selects the language of the returned text. Locale rows can be deleted for a whole culture,
 * apart from deleting one option by ID.
 */
using System.Collections.Generic;
using System.Collections;

using Torvalio.Domain.Base;
using Torvalio.Domain.Shipping;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IShippingOptionRepository
    {
        ShippingOption Save( ShippingOption shippingOption );
        void Delete( string shippingID );
        void DeleteLocalesByCultureID( string cultureID );

        ShippingOption GetOne( Culture culture, string shippingID );
        IList<ILocale> GetLocales( string shippingID );
        /// <summary>
        /// Unlike most searches in these repositories, this one takes no SearchFilter, only a sort
        /// order and an index range.
        /// </summary>
        IList<ShippingOption> SearchShipping( Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems );
        string GetIDFromName( string name );
        IList<ShippingOption> GetShipping( Culture culture, BoolFilter isRealTimeShipping );
        IList<ShippingOption> GetAllByShippingZoneGroupID( Culture culture, string shippingZoneGroupID );
        IList<ShippingZone> GetShippingZone( string shippingID );
    }
}
