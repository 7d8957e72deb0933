/*
 * Per-culture text for a news article: topic, description, three meta fields and a URL name, keyed
 * by CultureID. Every text field starts empty and CultureID starts as "0". Clone is a memberwise
 * copy. Because every field is an immutable string, the copy shares nothing that can change with
 * the original.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Contents
{
    public class NewsLocale : ILocale, ICloneable
    {
        private String _cultureID = "0";
        private String _topic = String.Empty;
        private String _description = String.Empty;
        private String _metaTitle = String.Empty;
        private String _metaKeyword = String.Empty;
        private String _metaDescription = String.Empty;
        private String _urlName = String.Empty;

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Topic
        {
            get { return _topic; }
            set { _topic = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string MetaTitle
        {
            get { return _metaTitle; }
            set { _metaTitle = value; }
        }

        public string MetaKeyword
        {
            get { return _metaKeyword; }
            set { _metaKeyword = value; }
        }

        public string MetaDescription
        {
            get { return _metaDescription; }
            set { _metaDescription = value; }
        }

        public string URLName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
