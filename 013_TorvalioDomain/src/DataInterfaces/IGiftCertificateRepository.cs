/*
 * Declares storage for gift certificates keyed by code: create, update, fetch, resolve a code from
 * a URL parameter or an order item ID, delete by code, order or order item, and list by order.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IGiftCertificateRepository
    {
        GiftCertificate Create( GiftCertificate giftCertificate );
        GiftCertificate Update( GiftCertificate giftCertificate );
        GiftCertificate GetOne( string giftCertificateCode );
        /// <summary>
        /// Two lookups that return only the certificate code, one from a URL parameter and one from
        /// an order item ID.
        /// </summary>
        string GetCodeFromUrlParameter( string urlParameter );
        string GetCodeFromOrderItemID( string orderItemID );
        IList<TableSchemaItem> GetTableSchema();
        void Delete( string giftCertificateCode );
        void DeleteByOrderID( string orderID );
        void DeleteByOrderItemID( string orderItemID );
        IList<GiftCertificate> GetAllByOrderID( string orderID );
        /// <summary>
        /// Returns a DataTable rather than typed GiftCertificate objects, unlike the other reads in
        /// this interface.
        /// </summary>
        DataTable SearchGiftCertificate( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
