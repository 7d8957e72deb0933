/*
 * Reads and writes PaymentLog rows with hand-written SQL through DataAccess, without caching. Save
 * always inserts a new row and copies the database-generated ID back onto the object it was given.
 * GetOne selects by ID and maps the first row, or returns PaymentLog.Null when no row matches.
 */
using System;
using System.Data;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class PaymentLogRepositoryNoCache : IPaymentLogRepository
    {
        #region Private

        /// <summary>
        /// This is the shared SELECT list for GetOne. Its column names must match the ones
        /// CreateOneFromRow reads.
        /// </summary>
        private const string AllPaymentLogFields =
            @"PaymentLogID, OrderID, TimeStamp, PaymentResponse, 
            PaymentGateWay, PaymentType ";

        private PaymentLog Create( PaymentLog paymentLog )
        {
            // TimeStamp is bracketed because TIMESTAMP is a T-SQL keyword. The trailing SELECT
            // @@Identity makes ExecuteScalar return the new row's identity value.
            string sqlCommand = @"INSERT INTO PaymentLog
                                ( OrderID,
                                  [TimeStamp],
                                  PaymentResponse,
                                  PaymentGateWay,
                                  PaymentType
                                )
                                VALUES
                                ( @OrderID,
                                  @TimeStamp,
                                  @PaymentResponse,
                                  @PaymentGateWay,
                                  @PaymentType
                                );SELECT @@Identity; ";

            // The parameter helpers take no names, so the values are listed in the same order as
            // their placeholders in the SQL.
            string paymentLogID = DataAccess.ExecuteScalar( sqlCommand,
              DataAccess.CreateParameterString( paymentLog.OrderID),
              DataAccess.CreateParameterDateTime( paymentLog.TimeStamp),
              DataAccess.CreateParameterString( paymentLog.PaymentResponse ),
              DataAccess.CreateParameterString( paymentLog.PaymentGateway ),
              DataAccess.CreateParameterString( paymentLog.PaymentType )
              );

            // The passed object itself is changed and returned, so the caller's own reference
            // gains the new ID.
            paymentLog.PaymentLogID = paymentLogID;

            return paymentLog;
        }

        private PaymentLog CreateOneFromRow( DataRow row )
        {
            PaymentLog paymentLog = new PaymentLog();

            paymentLog.PaymentLogID = row["PaymentLogID"].ToString();
            paymentLog.OrderID = row["OrderID"].ToString();
            paymentLog.TimeStamp = ConvertUtilities.ToDateTime( row["TimeStamp"] );
            paymentLog.PaymentResponse = row["PaymentResponse"].ToString();
            // DataTable column lookup ignores case, so this finds the PaymentGateWay column that
            // the SELECT names.
            paymentLog.PaymentGateway = row["PaymentGateway"].ToString();
            paymentLog.PaymentType = row["PaymentType"].ToString();

            return paymentLog;
        }
        
        #endregion

        #region IPaymentLogRepository Members

        public PaymentLog Save( PaymentLog paymentLog )
        {
            return Create( paymentLog );
        }

        public PaymentLog GetOne( String paymentLogID )
        {

            string sqlCommand = @"SELECT " + AllPaymentLogFields + @"
                                    FROM PaymentLog
                                    WHERE PaymentLogID = @PaymentLogID; ";

            DataTable paymentLogTable = DataAccess.ExecuteSelect( sqlCommand,
              DataAccess.CreateParameterString( paymentLogID ) );

            // Only the first row is mapped. An ID with no match returns PaymentLog.Null instead of
            // null.
            if (paymentLogTable.Rows.Count > 0)
                return CreateOneFromRow( paymentLogTable.Rows[0] );
            else
                return PaymentLog.Null;
        }

        #endregion
    }
}
