/*
 * Exposes gift certificate lookup by order ID as an instance method, passing the ID straight to
 * whichever IGiftCertificateRepository DataAccessContext resolves at call time.
 */
using System.Collections.Generic;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.DataSources
{
    public class GiftCertificateDataSource
    {
        public IList<GiftCertificate> GetAllByOrderID(string orderID)
        {
            return DataAccessContext.GiftCertificateRepository.GetAllByOrderID(orderID);
        }
    }
}
