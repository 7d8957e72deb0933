using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    /// <summary>
    /// One product image in thumbnail, regular and large versions, with per-culture locales loaded
    /// by ProductImageID.
    /// </summary>
    [Serializable]
    public class ProductImage : ICloneable, Torvalio.Domain.Base.ILocaleLoader
    {
        public ProductImage()
        {
            _locales = new Torvalio.Domain.Base.LocaleCollection<ProductImageLocale>( this );
        }

        /// <summary>
        /// Primary Key of the ProductImage Table.
        /// </summary>
        public string ProductImageID
        {
            get { return _productImageID; }
            set { _productImageID = value; }
        }

        /// <summary>
        /// Indicates the thumbnail version of the product image.
        /// </summary>
        public string ThumbnailImage
        {
            get { return _thumbnailImage; }
            set { _thumbnailImage = value; }
        }

        /// <summary>
        /// Indicates the regular version of the product image.
        /// </summary>
        public string RegularImage
        {
            get { return _regularImage; }
            set { _regularImage = value; }
        }

        /// <summary>
        /// Indicates the large version of the product image.
        /// </summary>
        public string LargeImage
        {
            get { return _largeImage; }
            set { _largeImage = value; }
        }

        /// <summary>
        /// Indicates the position of the image when sorting regular and large version.
        /// </summary>
        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool IsZoom
        {
            get { return _isZoom; }
            set { _isZoom = value; }
        }

        public bool IsEnlarge
        {
            get { return _isEnlarge; }
            set { _isEnlarge = value; }
        }

        public Torvalio.Domain.Base.LocaleCollection<ProductImageLocale> Locales
        {
            get { return _locales; }
        }
        // Methods

        public object Clone()
        {
            // This is a member-wise copy, except that the copy gets its own copy of the Locales
            // collection.
            ProductImage clone = (ProductImage) this.MemberwiseClone();
            clone._locales = (Torvalio.Domain.Base.LocaleCollection<ProductImageLocale>) _locales.Clone();
            return clone;
        }

        public IList<ILocale> GetLocales()
        {
            IList<ILocale> localeList = new List<ILocale>();
            // Each call queries the repository. Until an ID is assigned, the lookup uses the
            // default ID "0".
            foreach (ProductImageLocale locale in DataAccessContext.ProductRepository.GetImageLocales( ProductImageID ))
            {
                localeList.Add( locale );
            }
            return localeList;
        }

        #region Private
        /// <summary>
        /// IDs default to "0" and image paths to empty strings, never null.
        /// </summary>
        private string _productImageID = "0";
        private string _thumbnailImage = string.Empty;
        private string _regularImage = string.Empty;
        private string _largeImage = string.Empty;
        /// <summary>
        /// SortOrder starts at 0, and IsZoom and IsEnlarge start false.
        /// </summary>
        private int _sortOrder;
        private bool _isZoom;
        private bool _isEnlarge;

        private LocaleCollection<ProductImageLocale> _locales;

        #endregion
    }
}
