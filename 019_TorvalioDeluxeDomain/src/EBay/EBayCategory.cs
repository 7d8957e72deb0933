using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// An eBay category as the shop keeps it, and the categories a listing is put in
    /// (PimaryCategoryID, and SecondaryCategoryID when not empty).
    /// </summary>
    public class EBayCategory
    {
        private string _pimaryCategoryID = string.Empty;
        private string _pimaryCategoryName = string.Empty;
        /// <summary>
        /// Starts empty. By the summary, empty means the listing has no secondary category, so
        /// clear it rather than set it to null.
        /// </summary>
        private string _secondaryCategoryID = string.Empty;
        private int _categoryLevel = 0;
        /// <summary>
        /// Starts as an empty array, not null, so a category with no parents can be looped over
        /// without a null check.
        /// </summary>
        private string[] _categoryParentID = new string[0];
        private bool _isExpire = false;
        private bool _isLeafCategory = false;
        private bool _isLSD = false;
        private bool _isVirtual = false;

        public string PimaryCategoryID
        {
            get { return _pimaryCategoryID; }
            set { _pimaryCategoryID = value; }
        }

        public string PimaryCategoryName
        {
            get { return _pimaryCategoryName; }
            set { _pimaryCategoryName = value; }
        }

        public string SecondaryCategoryID
        {
            get { return _secondaryCategoryID; }
            set { _secondaryCategoryID = value; }
        }

        public int CategoryLevel
        {
            get { return _categoryLevel; }
            set { _categoryLevel = value; }
        }

        public string[] CategoryParentID
        {
            get { return _categoryParentID; }
            set { _categoryParentID = value; }
        }

        public bool IsExpire
        {
            get { return _isExpire; }
            set { _isExpire = value; }
        }

        public bool IsLeafCategory
        {
            get { return _isLeafCategory; }
            set { _isLeafCategory = value; }
        }

        public bool IsLSD
        {
            get { return _isLSD; }
            set { _isLSD = value; }
        }

        public bool IsVirtual
        {
            get { return _isVirtual; }
            set { _isVirtual = value; }
        }
    }
}
