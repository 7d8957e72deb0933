/*
 * Lists gift certificates through the web service. After the ticket check, the repository search
 * returns a DataTable rather than domain objects. Each row is therefore first read into a
 * GiftCertificate by column name, then copied into a GiftCertificateConstraints by
 * ConvertGiftCertificateToConstraints. The request's StartIndex and EndIndex limit the rows
 * returned. Any failure after the ticket check, including a row value that cannot be converted, is
 * logged and ends the listing with an error message.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Payments;
using Torvalio.WebAppLib;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using System.Data;

namespace Torvalio.WebServices.GiftCertificates
{
    public class GiftCertificateService : IGiftCertificateService
    {
        /// <summary>
        /// Copies the fields one by one with no conversion, so the values already set on
        /// GiftCertificate pass through unchanged.
        /// </summary>
        private GiftCertificateConstraints ConvertGiftCertificateToConstraints( GiftCertificate giftCertificate )
        {
            GiftCertificateConstraints con = new GiftCertificateConstraints();

            con.ExpireDate = giftCertificate.ExpireDate;
            con.GiftCertificateCode = giftCertificate.GiftCertificateCode;
            con.GiftValue = giftCertificate.GiftValue;
            con.IsActive = giftCertificate.IsActive;
            con.IsExpirable = giftCertificate.IsExpirable;
            con.NeedPhysical = giftCertificate.NeedPhysical;
            con.OrderItemID = giftCertificate.OrderItemID;
            con.PersonalNote = giftCertificate.PersonalNote;
            con.ProductID = giftCertificate.ProductID;
            con.Recipient = giftCertificate.Recipient;
            con.RemainValue = giftCertificate.RemainValue;
            con.UrlParameter = giftCertificate.UrlParameter;

            return con;
        }

        public GiftCertificateListResponseMessage ListGiftCertificates( GiftCertificateListRequestMessage ListMessage )
        {
            GiftCertificateListResponseMessage responseMessage = new GiftCertificateListResponseMessage();

            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";

                return responseMessage;
            }

            try
            {
                SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                int totalCount = 0;
                // "GiftCertificateCode" is passed to the search as its field name argument.
                DataTable giftCertificateTable = DataAccessContext.GiftCertificateRepository.SearchGiftCertificate( "GiftCertificateCode", searchFilter, ListMessage.SearchFilter.StartIndex,
                                                                                            ListMessage.SearchFilter.EndIndex, out totalCount );

                // The list is created before the loop, so a row that fails to convert leaves the
                // earlier rows in the list beside the error message.
                responseMessage.GiftCertificates = new List<GiftCertificateConstraints>();

                // The variable is declared once but gets a new instance for each row, so every
                // added contract comes from its own object.
                GiftCertificate giftCertificate;
                foreach ( DataRow row in giftCertificateTable.Rows )
                {
                    giftCertificate = new GiftCertificate();
                    
                    // Convert.ToDateTime, ToDecimal and ToBoolean throw InvalidCastException on a
                    // DBNull cell, so a single NULL in those columns sends the loop into the
                    // catch. The ToString calls below turn DBNull into an empty string instead.
                    giftCertificate.ExpireDate = Convert.ToDateTime( row["ExpireDate"] );
                    giftCertificate.GiftCertificateCode = row["GiftCertificateCode"].ToString();
                    giftCertificate.GiftValue = Convert.ToDecimal( row["GiftValue"] );
                    giftCertificate.IsActive = Convert.ToBoolean( row["IsActive"] );
                    giftCertificate.IsExpirable = Convert.ToBoolean( row["IsExpirable"] );
                    giftCertificate.NeedPhysical = Convert.ToBoolean( row["NeedPhysical"] );
                    giftCertificate.OrderItemID = row["OrderItemID"].ToString();
                    giftCertificate.PersonalNote = row["PersonalNote"].ToString();
                    giftCertificate.ProductID = row["ProductID"].ToString();
                    giftCertificate.Recipient = row["Recipient"].ToString();
                    giftCertificate.RemainValue = Convert.ToDecimal( row["RemainValue"] );
                    giftCertificate.UrlParameter = row["UrlParameter"].ToString();

                    responseMessage.GiftCertificates.Add( ConvertGiftCertificateToConstraints( giftCertificate ) );
                }
            }
            catch ( Exception exc )
            {
                WebUtilities.LogError( exc );
                responseMessage.ErrorMessage = "Error: Cannot get stores from repository";
            }

            return responseMessage;
        }
    }
}
