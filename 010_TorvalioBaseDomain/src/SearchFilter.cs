/*
 * Describes one search criterion as a serializable value: a filter type, a field name and two
 * string values. It is built either through the four-argument constructor or through the nested
 * Factory, whose chained With calls feed that constructor. The properties are read-only, and only
 * Clear changes an existing instance, resetting it to type None with empty strings. ToString gives
 * a readable summary that leaves out empty or null parts.
 */
using System;

namespace Torvalio.Base.Domain
{
    [Serializable]
    public class SearchFilter
    {
        public enum SearchFilterType
        {
            None,
            Text,
            Boolean,
            ValueRange,
            Date
        }

        #region Public Methods

        public static Factory GetFactory()
        {
            return new Factory();
        }

        #endregion

        #region Public Properties

        public SearchFilterType FilterType
        {
            get
            {
                return _filterType;
            }
        }
        public string FieldName
        {
            get
            {
                return _fieldName;
            }
        }
        public string Value1
        {
            get
            {
                return _value1;
            }
        }
        public string Value2
        {
            get
            {
                return _value2;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calls Clear, so a default filter has type None and empty strings rather than nulls.
        /// </summary>
        public SearchFilter()
        {
            Clear();
        }

        /// <summary>
        /// Stores the values as given and keeps nulls, which ToString treats like empty strings.
        /// </summary>
        public SearchFilter( SearchFilterType filterType, string fieldName, string value1, string value2 )
        {
            _filterType = filterType;
            _fieldName = fieldName;
            _value1 = value1;
            _value2 = value2;
        }

        public void Clear()
        {
            _filterType = SearchFilterType.None;
            _fieldName = string.Empty;
            _value1 = string.Empty;
            _value2 = string.Empty;
        }

        /// <summary>
        /// Always starts with the type name. For example, Text with field Name, value1 abc and an
        /// empty value2 gives "Text, Field Name: Name, Value1: abc", and a cleared filter gives
        /// just "None".
        /// </summary>
        public override string ToString()
        {
            string str = _filterType.ToString();
            if (!string.IsNullOrEmpty( _fieldName ))
                str += ", Field Name: " + _fieldName;
            if (!string.IsNullOrEmpty( _value1 ))
                str += ", Value1: " + _value1;
            if (!string.IsNullOrEmpty( _value2 ))
                str += ", Value2: " + _value2;

            return str;
        }

        #endregion

        #region Private Variables

        private SearchFilterType _filterType;
        private string _fieldName;
        private string _value1;
        private string _value2;

        #endregion

        /// <summary>
        /// Builder whose With methods return the same instance for chaining. Unset values stay None
        /// or empty, and each Create call yields a new filter from the current values.
        /// </summary>
        public class Factory
        {
            public Factory()
            {
            }
            #region Public Methods

            public Factory WithFilterType( SearchFilterType value )
            {
                _filterType = value;
                return this;
            }
            public Factory WithFieldName( string value )
            {
                _fieldName = value;
                return this;
            }
            public Factory WithValue1( string value )
            {
                _value1 = value;
                return this;
            }
            public Factory WithValue2( string value )
            {
                _value2 = value;
                return this;
            }
            public SearchFilter Create()
            {
                return new SearchFilter( _filterType, _fieldName,
                    _value1, _value2 );
            }

            #endregion

            #region Private Variables

            private SearchFilterType _filterType = SearchFilterType.None;
            private string _fieldName = string.Empty;
            private string _value1 = string.Empty;
            private string _value2 = string.Empty;

            #endregion
        }
    }
}
