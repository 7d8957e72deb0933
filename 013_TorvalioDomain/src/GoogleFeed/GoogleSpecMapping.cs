/*
 * Links a feed tag and one of its values to a product specification item, and keeps the tag,
 * value, item and group names beside the IDs. Like the other feed types, it offers a shared
 * null-object through Null and IsNull.
 */
using System;

namespace Torvalio.Domain.GoogleFeed
{
    public class GoogleSpecMapping : ICloneable
    {
        /// <summary>
        /// ID fields default to "0" and text fields to empty.
        /// </summary>
        private string _googleFeedTagID = "0";
        private string _googleFeedTagName = string.Empty;
        /// <summary>
        /// Together with _googleFeedTagID, identifies which tag value the specification maps to.
        /// </summary>
        private string _googleFeedTagValueID = "0";
        private string _googleFeedTagValueName = string.Empty;
        private string _specificationItemID = "0";
        private string _specificationItemDisplayName = string.Empty;
        private string _specificationGroupName = string.Empty;
        private string _specificationGroupDisplayName = string.Empty;
        private string _specificationValue = string.Empty;

        public GoogleSpecMapping()
        { }

        public static GoogleSpecMapping Null
        {
            get { return NullGoogleSpecMapping.Instance; }
        }

        /// <summary>
        /// NullGoogleSpecMapping overrides this to return true.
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

        /// <summary>
        /// Several property names differ from their fields: TagName reads the tag-name field,
        /// ValueName reads the tag-value name, DisplayName reads the specification item's display
        /// name, and Value reads the specification value.
        /// </summary>
        public string TagName
        {
            set { _googleFeedTagName = value; }
            get { return _googleFeedTagName; }
        }

        public string GoogleFeedTagValueID
        {
            set { _googleFeedTagValueID = value; }
            get { return _googleFeedTagValueID; }
        }

        public string ValueName
        {
            set { _googleFeedTagValueName = value; }
            get { return _googleFeedTagValueName; }
        }

        public string SpecificationItemID
        {
            set { _specificationItemID = value; }
            get { return _specificationItemID; }
        }

        public string DisplayName
        {
            set { _specificationItemDisplayName = value; }
            get { return _specificationItemDisplayName; }
        }

        public string SpecificationGroupName
        {
            set { _specificationGroupName = value; }
            get { return _specificationGroupName; }
        }

        public string SpecificationGroupDisplayName
        {
            set { _specificationGroupDisplayName = value; }
            get { return _specificationGroupDisplayName; }
        }

        public string Value
        {
            set { _specificationValue = value; }
            get { return _specificationValue; }
        }

        public object Clone()
        {
            // All nine fields are strings, so the memberwise copy is independent of the original.
            GoogleSpecMapping googleSpecMapping = ( GoogleSpecMapping )MemberwiseClone();
            return googleSpecMapping;
        }
    }
}
