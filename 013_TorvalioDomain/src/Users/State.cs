using System;

namespace Torvalio.Domain.Users
{
    /// <summary>
    /// One state, province or region of a country, keyed by CountryCode plus StateCode. Every
    /// field is a string, an int or a bool, so a shallow clone is a full copy.
    /// </summary>
    [Serializable]
    public class State : ICloneable
    {
        private string _countryCode = string.Empty;
        private string _stateCode = string.Empty;
        private string _stateName = string.Empty;
        private int _sortOrder = 0;
        private bool _enabled = true;

        public State()
        {
        }

        public object Clone()
        {
            State state = ( State ) MemberwiseClone();
            return state;
        }

        public static State Null
        {
            get { return NullState.Instance; }
        }

        /// <summary>
        /// State.Null returns NullState.Instance, so check IsNull rather than comparing to null.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }

        public string StateCode
        {
            get { return _stateCode; }
            set { _stateCode = value; }
        }

        public string StateName
        {
            get { return _stateName; }
            set { _stateName = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
