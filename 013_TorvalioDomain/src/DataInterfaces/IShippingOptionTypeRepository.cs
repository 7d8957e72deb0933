/*
 * Fetches a shipping option type by ID, or resolves a type name to its ID.
 */
using Torvalio;
using Torvalio.Domain.Shipping;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IShippingOptionTypeRepository
    {
        ShippingOptionType GetOne( string shippingMethodTypeID );
        string GetIDByName( string typeName );
    }
}
