/*
 * Holds a recurring payment profile: its identifiers and status, the interval and unit, the counts
 * of regular and trial cycles, four boundary dates, and prices, shipping, tax and discount for the
 * trial and regular phases. SetRecurringPeriod fills the four dates from today by calling
 * CalculateRecurringDate once per boundary. That method turns the unit string into a private enum
 * and shifts the date by interval times cycles. Clone makes a memberwise copy. Null and IsNull
 * form a null-object pattern: NullRecurringProfile is one shared instance whose IsNull is true, so
 * callers can test for a missing profile without null references.
 */
using System;

namespace Torvalio.Domain.Orders
{
    public class RecurringProfile : ICloneable
    {
        #region RecurringDate

        /// <summary>
        /// Selects which of the four boundary dates CalculateRecurringDate returns.
        /// </summary>
        private enum RecurringDate
        {
            RegularBegin,
            RegularEnd,
            TrialBegin,
            TrialEnd,
        }

        #endregion

        #region RecurringUnit

        /// <summary>
        /// The member names are lower case because ParseRecurringUnit lower-cases its input before
        /// Enum.Parse. That makes "Month", "MONTH" and "month" all match.
        /// </summary>
        private enum RecurringUnit
        {
            day,
            week,
            month,
            year,
        }

        #endregion

        /// <summary>
        /// Identifiers start as the string "0" rather than null or empty.
        /// </summary>
        private string _recurringID = "0";
        private string _referenceID = "0";
        private string _recurringStatus = String.Empty;
        private Int32 _recurringInterval = 0;
        private String _recurringIntervalUnit = String.Empty;
        private Int32 _recurringNumberOfCycles = 0;
        private Int32 _recurringNumberOfTrialCycles = 0;
        /// <summary>
        /// All date fields default to the moment of construction until SetRecurringPeriod or a
        /// setter overwrites them.
        /// </summary>
        private DateTime _beginRecurringDate = System.DateTime.Now;
        private DateTime _endRecurringDate = System.DateTime.Now;
        private DateTime _beginTrialDate = System.DateTime.Now;
        private DateTime _endTrialDate = System.DateTime.Now;
        private Int32 _recurringSequence = 0;
        private DateTime _updateTime = System.DateTime.Now;
        private decimal _trialPrice = 0;
        private decimal _regularPrice = 0;
        private String _recurringDescription = String.Empty;
        private decimal _regularShipping = 0;
        private decimal _regularTax = 0;
        private decimal _regularDiscount = 0;
        private decimal _trialShipping = 0;
        private decimal _trialTax = 0;
        private decimal _trialDiscount = 0;

        public RecurringProfile()
        {
        }

        /// <summary>
        /// Returns the single shared null-object. Check IsNull on it rather than comparing to null.
        /// </summary>
        public static RecurringProfile Null
        {
            get
            {
                return NullRecurringProfile.Instance;
            }
        }

        /// <summary>
        /// Virtual so that NullRecurringProfile can report true. Every ordinary profile reports
        /// false.
        /// </summary>
        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }

        public string RecurringID
        {
            get
            {
                return _recurringID;
            }
            set
            {
                _recurringID = value;
            }
        }

        public string ReferenceID
        {
            get
            {
                return _referenceID;
            }
            set
            {
                _referenceID = value;
            }
        }

        public string RecurringStatus
        {
            get
            {
                return _recurringStatus;
            }
            set
            {
                _recurringStatus = value;
            }
        }

        public Int32 RecurringInterval
        {
            get
            {
                return _recurringInterval;
            }
            set
            {
                _recurringInterval = value;
            }
        }

        public String RecurringIntervalUnit
        { 
            get
            {
                return _recurringIntervalUnit;
            }
            set
            {
                _recurringIntervalUnit = value;
            }
        }

        public Int32 RecurringNumberOfCycles
        {
            get
            {
                return _recurringNumberOfCycles;
            }
            set
            {
                _recurringNumberOfCycles = value;
            }
        }

        public Int32 RecurringNumberOfTrialCycles
        {
            get
            {
                return _recurringNumberOfTrialCycles;
            }
            set
            {
                _recurringNumberOfTrialCycles = value;
            }
        }

        public DateTime BeginRecurringDate
        {
            get
            {
                return _beginRecurringDate;
            }
            set
            {
                _beginRecurringDate = value;
            }
        }

        public DateTime EndRecurringDate
        {
            get
            {
                return _endRecurringDate;
            }
            set
            {
                _endRecurringDate = value;
            }
        }

        public DateTime BeginTrialDate
        {
            get
            {
                return _beginTrialDate;
            }
            set
            {
                _beginTrialDate = value;
            }
        }

        public DateTime EndTrialDate
        {
            get
            {
                return _endTrialDate;
            }
            set
            {
                _endTrialDate = value;
            }
        }

        public Int32 RecurringSequence
        {
            get
            {
                return _recurringSequence;
            }
            set
            {
                _recurringSequence = value;
            }
        }

        public DateTime UpdateTime
        {
            get
            {
                return _updateTime;
            }
            set
            {
                _updateTime = value;
            }
        }

        public decimal TrialPrice
        {
            get
            {
                return _trialPrice;
            }
            set
            {
                _trialPrice = value;
            }
        }

        public decimal RegularPrice
        {
            get
            {
                return _regularPrice;
            }
            set
            {
                _regularPrice = value;
            }
        }

        public String RecurringDescription
        {
            get
            {
                return _recurringDescription;
            }
            set
            {
                _recurringDescription = value;
            }
        }

        public decimal RegularShipping
        {
            get
            {
                return _regularShipping;
            }
            set
            {
                _regularShipping = value;
            }
        }
        public decimal RegularTax
        {
            get
            {
                return _regularTax;
            }
            set
            {
                _regularTax = value;
            }
        }

        public decimal RegularDiscount
        {
            get
            {
                return _regularDiscount;
            }
            set
            {
                _regularDiscount = value;
            }
        }

        public decimal TrialShipping
        {
            get
            {
                return _trialShipping;
            }
            set
            {
                _trialShipping = value;
            }
        }

        public decimal TrialTax
        {
            get
            {
                return _trialTax;
            }
            set
            {
                _trialTax = value;
            }
        }

        public decimal TrialDiscount
        {
            get
            {
                return _trialDiscount;
            }
            set
            {
                _trialDiscount = value;
            }
        }


        /// <summary>
        /// Every field is a string or a value type, so the copy shares no mutable state with the
        /// source. Cloning Null yields a separate NullRecurringProfile whose IsNull is still true.
        /// </summary>
        public object Clone()
        {
            RecurringProfile recurringProfile = (RecurringProfile)this.MemberwiseClone();
            return recurringProfile;
        }

        /// <summary>
        /// Only the four date fields are written. The interval, unit and cycle arguments are not
        /// stored in RecurringInterval or the other properties. Example with interval 1, "month",
        /// 12 regular and 2 trial cycles: trial begin is today, trial end is today plus 1 month,
        /// regular begin is today plus 2 months, and regular end is today plus 13 months.
        /// </summary>
        public void SetRecurringPeriod(Int32 interval, string intervalUnit, Int32 numberOfRegularCycles, Int32 numberOfTrialCycles)
        {
            // DateTime.Today is midnight of the local date, so the computed dates carry no time of
            // day.
            _beginRecurringDate = CalculateRecurringDate(DateTime.Today, interval, intervalUnit, numberOfRegularCycles, numberOfTrialCycles, RecurringDate.RegularBegin);
            _endRecurringDate = CalculateRecurringDate(DateTime.Today, interval, intervalUnit, numberOfRegularCycles, numberOfTrialCycles, RecurringDate.RegularEnd);
            _beginTrialDate = CalculateRecurringDate(DateTime.Today, interval, intervalUnit, numberOfRegularCycles, numberOfTrialCycles, RecurringDate.TrialBegin);
            _endTrialDate = CalculateRecurringDate(DateTime.Today, interval, intervalUnit, numberOfRegularCycles, numberOfTrialCycles, RecurringDate.TrialEnd);
        }

        #region Private

        /// <summary>
        /// Each date after the trial start marks the start of a cycle: the trial end is the start
        /// of the last trial cycle, and the regular end is the start of the last regular cycle.
        /// </summary>
        private DateTime CalculateRecurringDate(DateTime dateTimeNow, Int32 recurringInterval, string recurringIntervalUnit, Int32 recurringIntervalNumberOfCycle, Int32 recurringIntervalNumberOfTrialCycle, RecurringDate recurringDateType)
        {
            switch (recurringDateType)
            {
                case RecurringDate.RegularBegin:
                    // With no trial, the regular phase starts today. Otherwise it starts after the
                    // full trial length, for example 2 cycles of 1 month gives today plus 2
                    // months.
                    if (recurringIntervalNumberOfTrialCycle == 0)
                        return dateTimeNow;
                    else
                        return RecurringAddTime(dateTimeNow, recurringInterval, recurringIntervalNumberOfTrialCycle, ParseRecurringUnit(recurringIntervalUnit));

                case RecurringDate.RegularEnd:
                    // Goes first to the start of the last trial cycle, then on by the regular
                    // cycle count. With 0 trial cycles the first step is minus one interval. For
                    // example, 1 month and 12 cycles gives today minus 1 plus 12, which is today
                    // plus 11 months, the start of the last regular cycle.
                    return RecurringAddTime(RecurringAddTime(dateTimeNow, recurringInterval, recurringIntervalNumberOfTrialCycle - 1, ParseRecurringUnit(recurringIntervalUnit)), recurringInterval, recurringIntervalNumberOfCycle, ParseRecurringUnit(recurringIntervalUnit));

                case RecurringDate.TrialBegin:
                    return dateTimeNow;

                case RecurringDate.TrialEnd:
                    // With 0 trial cycles this gives a date one interval before today, which is
                    // earlier than TrialBegin.
                    return RecurringAddTime(dateTimeNow, recurringInterval, recurringIntervalNumberOfTrialCycle - 1, ParseRecurringUnit(recurringIntervalUnit));

                default:
                    throw new Exception("Unknow period : " + recurringDateType.ToString());
            }
        }

        private RecurringUnit ParseRecurringUnit(string unit)
        {
            // Enum.Parse throws ArgumentException for an unrecognised name such as "days". A null
            // unit throws on ToLower. A numeric string such as "2" also parses, giving month.
            return (RecurringUnit)Enum.Parse(typeof(RecurringUnit), unit.ToLower());
        }

        /// <summary>
        /// The offset is interval times cycles, with weeks counted as 7 days. AddMonths and
        /// AddYears clamp the day to the end of a shorter month, so a 31st moved by one month can
        /// land on the 30th. A result outside the DateTime range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private DateTime RecurringAddTime(DateTime dateTimeNow, Int32 recurringInterval, Int32 recurringIntervalCycle, RecurringUnit recurringUnit)
        {
            switch (recurringUnit)
            {
                case RecurringUnit.day:
                    return dateTimeNow.AddDays(recurringInterval * recurringIntervalCycle);

                case RecurringUnit.week:
                    return dateTimeNow.AddDays(recurringInterval * recurringIntervalCycle * 7);

                case RecurringUnit.month:
                    return dateTimeNow.AddMonths(recurringInterval * recurringIntervalCycle);

                case RecurringUnit.year:
                    return dateTimeNow.AddYears(recurringInterval * recurringIntervalCycle);

                default:
                    // Reached only when an undefined numeric value came through
                    // ParseRecurringUnit.
                    throw new Exception("Unknow period unit: " + recurringUnit.ToString());
            }
        }

        #endregion
    }

    /// <summary>
    /// Null-object form of RecurringProfile. The private constructor means the static _instance is
    /// the only object of this type.
    /// </summary>
    public class NullRecurringProfile : RecurringProfile
    {
        private NullRecurringProfile()
            : base()
        {
        }

        // This is the one and only instance of this single instance
        #region Public

        public static RecurringProfile Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The one override. Every other member behaves as in a default-constructed profile, and
        /// the setters still change the shared instance.
        /// </summary>
        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Built once when the type is first used, and returned by Instance and by
        /// RecurringProfile.Null.
        /// </summary>
        static readonly RecurringProfile _instance = new NullRecurringProfile();

        #endregion
    }
}
