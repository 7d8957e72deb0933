/*
 * Holds recurring billing settings: interval length and unit, number of cycles, number of trial
 * cycles and the trial amount.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductRecurringConstraints" )]
    public class ProductRecurringConstraints
    {
        public enum IntervalUnit
        {
            Day = 0,
            Week = 1,
            Month = 2,
            Year = 3,
        }

        [DataMember]
        public int RecurringInterval;

        /// <summary>
        /// RecurringIntervalUnit is a plain string, so the serializer does not limit it to the
        /// IntervalUnit names above.
        /// </summary>
        [DataMember( IsRequired = true )]
        public string RecurringIntervalUnit = String.Empty;

        [DataMember]
        public int RecurringNumberOfCycles;

        [DataMember]
        public int RecurringNumberOfTrialCycles;

        [DataMember]
        public decimal RecurringTrialAmount;
    }
}
