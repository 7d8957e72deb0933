/*
 * Pairs a feed tag with a product option group, storing both IDs and both names as strings, with a
 * shared null-object through Null and IsNull.
 */
using System;

namespace Torvalio.Domain.GoogleFeed
{
    public class GoogleOptionMapping : ICloneable
    {
        /// <summary>
        /// Both IDs default to "0" and both names to empty until set.
        /// </summary>
        private string _googleFeedTagID = "0";
        private string _googleFeedTagName = string.Empty;
        private string _optionGroupID = "0";
        private string _optionGroupName = string.Empty;

        public GoogleOptionMapping()
        { }

        public static GoogleOptionMapping Null
        {
            get { return NullGoogleOptionMapping.Instance; }
        }

        /// <summary>
        /// NullGoogleOptionMapping overrides this to return true.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        public string GoogleFeedTagID
        {
            set { _googleFeedTagID = value; }
            get { return _googleFeedTagID; }
        }

        public string GoogleFeedTagName
        {
            set { _googleFeedTagName = value; }
            get { return _googleFeedTagName; }
        }

        public string OptionGroupID
        {
            set { _optionGroupID = value; }
            get { return _optionGroupID; }
        }

        public string OptionGroupName
        {
            set { _optionGroupName = value; }
            get { return _optionGroupName; }
        }

        public object Clone()
        {
            // The memberwise copy is fully independent, because every field is an immutable
            // string.
            GoogleOptionMapping googleOptionMapping = ( GoogleOptionMapping )MemberwiseClone();
            return googleOptionMapping;
        }
    }
}
