/*
 * Defines storage for PayPalIpn records keyed by string ID, plus a lookup that maps a reference ID
 * back to that ID.
 */
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IPayPalIpnRepository
    {
        PayPalIpn Save( PayPalIpn payPalIpn );
        PayPalIpn GetOne( string ipnID );
        void Delete( string ipnID );

        string GetIpnIDByReferenceID( string referenceID );
    }
}
