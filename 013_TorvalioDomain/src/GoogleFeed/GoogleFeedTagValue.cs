/*
 * One named value of a feed tag, linked to its tag through GoogleFeedTagID, with a shared
 * null-object through Null and IsNull.
 */
using System;

namespace Torvalio.Domain.GoogleFeed
{
    public class GoogleFeedTagValue : ICloneable
    {
        private string _googleFeedTagValueID = "0";
        private string _googleFeedTagValueName = string.Empty;
        /// <summary>
        /// Defaults to "0" until the value is attached to a tag.
        /// </summary>
        private string _googleFeedTagID = "0";

        public GoogleFeedTagValue()
        { }

        public string GoogleFeedTagValueID
        {
            set { _googleFeedTagValueID = value; }
            get { return _googleFeedTagValueID; }
        }

        /// <summary>
        /// Reads and writes the value-name field.
        /// </summary>
        public string ValueName
        {
            set { _googleFeedTagValueName = value; }
            get { return _googleFeedTagValueName; }
        }

        public string GoogleFeedTagID
        {
            set { _googleFeedTagID = value; }
            get { return _googleFeedTagID; }
        }

        public static GoogleFeedTagValue Null
        {
            get { return NullGoogleFeedTagValue.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public object Clone()
        {
            // All fields are strings, so the memberwise copy can be changed without affecting the
            // original.
            GoogleFeedTagValue googleFeedTagValue = ( GoogleFeedTagValue )MemberwiseClone();
            return googleFeedTagValue;
        }
    }
}
