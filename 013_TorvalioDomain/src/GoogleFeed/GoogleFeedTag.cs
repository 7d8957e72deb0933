/*
 * A product-feed tag with its ID, name, type ID and type name held as strings, plus a shared
 * null-object through Null and IsNull.
 */
using System;

namespace Torvalio.Domain.GoogleFeed
{
    public class GoogleFeedTag : ICloneable
    {
        /// <summary>
        /// Has explicit values 1 and 2; the string GoogleFeedTagTypeID defaults to "0", which
        /// matches neither member.
        /// </summary>
        public enum GoogleFeedTagType
        {
            Apparel = 1,
            Variant = 2
        }
        private string _googleFeedTagID = "0";
        private string _googleFeedTagName = string.Empty;
        private string _googleFeedTagTypeID = "0";
        private string _googleFeedTagTypeName = string.Empty;

        public GoogleFeedTag()
        { }

        public static GoogleFeedTag Null
        {
            get { return NullGoogleFeedTag.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string GoogleFeedTagID
        {
            set { _googleFeedTagID = value; }
            get { return _googleFeedTagID; }
        }

        /// <summary>
        /// Backed by the tag-name field, although the property name is shorter.
        /// </summary>
        public string TagName
        {
            set { _googleFeedTagName = value; }
            get { return _googleFeedTagName; }
        }

        public string GoogleFeedTagTypeID
        {
            set { _googleFeedTagTypeID = value; }
            get { return _googleFeedTagTypeID; }
        }

        public string TagTypeName
        {
            set { _googleFeedTagTypeName = value; }
            get { return _googleFeedTagTypeName; }
        }

        public object Clone()
        {
            // The shallow copy is independent because all fields are strings.
            GoogleFeedTag googleFeedTag = ( GoogleFeedTag )MemberwiseClone();
            return googleFeedTag;
        }
    }
}
