/*
 * Describes one search filter and the result window: a FilterType, a field name, one or two
 * values, and start and end indexes. Value2 is the only optional member.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.SearchFilters
{
    [DataContract( Name = "SearchFilterConstraints" )]
    public class SearchFilterConstraints
    {
        /// <summary>
        /// FilterType is serialized by member name, so an unknown name fails deserialization.
        /// </summary>
        public enum FilterType
        {
            None = 0,

            Text = 1,

            Boolean = 2,

            ValueRange = 3,

            Date = 4
        }

        [DataMember( IsRequired = true )]
        public FilterType SearchType;

        [DataMember( IsRequired = true )]
        public string FieldName;

        [DataMember( IsRequired = true )]
        public string Value1;

        [DataMember]
        public string Value2;

        [DataMember( IsRequired = true )]
        public Int32 StartIndex;

        [DataMember( IsRequired = true )]
        public Int32 EndIndex;
    }
}
