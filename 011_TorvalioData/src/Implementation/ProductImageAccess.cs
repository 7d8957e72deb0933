/*
 * Saves product images in ProductImage, and each image's per-culture alt and title text in
 * ProductImageLocale, then loads them back as entity lists. Single-item writes come through the
 * Create, Update and Delete overrides of BaseListedDataAccess. Create inserts the image, reads the
 * new ID back with SELECT @@Identity, stores it on the item and then inserts its locales. Update
 * and Delete keep the locale rows in step by deleting all of an image's locale rows; Update then
 * reinserts item.Locales. Loading runs GetByProductID ordered by SortOrder, with one extra locale
 * query per image. Further queries shift sort orders when the primary image is removed and count
 * rows that share an image path.
 */
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data.Implementation;
using Torvalio.Base.Domain;
using Torvalio.Data;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using DataAccess = Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    class ProductImageAccess : BaseListedDataAccess<string, ProductImage>
    {
        /// <summary>
        /// The leading and trailing spaces matter, because this text is joined directly between
        /// "SELECT " and "FROM".
        /// </summary>
        const string AllProductImageFields =
            " ProductImageID, ProductID, ThumbnailImage, RegularImage, LargeImage, SortOrder, IsZoom, IsEnlarge ";

        /// <summary>
        /// Spaced for the same reason as the image field list, so that "FROM" does not run into
        /// TitleTag.
        /// </summary>
        const string AllProductImageLocaleFields =
            " ProductImageID, CultureID, AltTag, TitleTag ";

        /// <summary>
        /// Copies the image columns into a new ProductImage. ProductID is selected but not copied,
        /// and Locales is filled afterwards by ConvertTableToList.
        /// </summary>
        private ProductImage CreateOneFromRow( DataRow row )
        {
            ProductImage result = new ProductImage();

            result.ProductImageID = ConvertUtilities.ToString( row[ "ProductImageID" ] );
            result.ThumbnailImage = ConvertUtilities.ToString( row[ "ThumbnailImage" ] );
            result.RegularImage = ConvertUtilities.ToString( row[ "RegularImage" ] );
            result.LargeImage = ConvertUtilities.ToString( row[ "LargeImage" ] );
            result.SortOrder = ConvertUtilities.ToInt32( row[ "SortOrder" ] );
            result.IsZoom = ConvertUtilities.ToBoolean( row[ "IsZoom" ] );
            result.IsEnlarge = ConvertUtilities.ToBoolean( row[ "IsEnlarge" ] );

            return result;
        }

        /// <summary>
        /// ProductImageID is not set on the locale; it is known from the image the locale is loaded
        /// for.
        /// </summary>
        private ProductImageLocale CreateOneLocaleFromRow( DataRow row )
        {
            ProductImageLocale result = new ProductImageLocale();

            result.CultureID = ConvertUtilities.ToString( row[ "CultureID" ] );
            result.AltTag = ConvertUtilities.ToString( row[ "AltTag" ] );
            result.TitleTag = ConvertUtilities.ToString( row[ "TitleTag" ] );
           
            return result;
        }

        /// <summary>
        /// Keeps the table's row order and attaches each image's locales with its own
        /// GetImageLocale query. A product with 5 images therefore costs 1 image query plus 5
        /// locale queries.
        /// </summary>
        private IEntityList<ProductImage> ConvertTableToList( DataTable table )
        {
            IEntityList<ProductImage> list = new EntityList<ProductImage>();


            foreach ( DataRow row in table.Rows )
            {
                ProductImage newItem = CreateOneFromRow( row );

                IEntityList<ProductImageLocale> productLocaleList = GetImageLocale( newItem.ProductImageID );

                foreach ( ProductImageLocale item in productLocaleList )
                {
                    newItem.Locales.Add( item );
                }

                list.Add( newItem );
            }

            return list;
        }

        private IEntityList<ProductImageLocale> ConvertLocaleTableToList( DataTable table )
        {
            IEntityList<ProductImageLocale> list = new EntityList<ProductImageLocale>();


            foreach ( DataRow row in table.Rows )
            {
                ProductImageLocale locale = CreateOneLocaleFromRow( row );
                list.Add( locale );
            }

            return list;
        }

        private void CreateProductImageLocale( string productImageID, ProductImageLocale locale )
        {
            const string ProductImageLocaleInsertText =
                "INSERT INTO ProductImageLocale " +
                    "(ProductImageID, CultureID, AltTag, TitleTag) " +
                "VALUES (@productImageID, @CultureID, @AltTag, @Title);";

            DataAccess.DataAccess.ExecuteScalar( ProductImageLocaleInsertText,
                DataAccess.DataAccess.CreateParameterString( productImageID ),
                DataAccess.DataAccess.CreateParameterString( locale.CultureID ),
                DataAccess.DataAccess.CreateParameterString( locale.AltTag ),
                DataAccess.DataAccess.CreateParameterString( locale.TitleTag ) );
        }

        /// <summary>
        /// Removes every locale row of one image. Update uses it before reinserting the item's
        /// locales, and Delete uses it after removing the image row.
        /// </summary>
        private void DeleteProductImageLocale(string productImageID)
        {
            const string ProductImageLocaleDeleteText =
                "DELETE FROM ProductImageLocale WHERE ProductImageID = @ProductImageID;";

            DataAccess.DataAccess.ExecuteNonQuery( ProductImageLocaleDeleteText,
                DataAccess.DataAccess.CreateParameterString( productImageID ) );
        }

        // Create, Update, Delete methods for BaseListedDataAccess ****************************************
        protected override void Create(string productID, ProductImage item)
        {
            // The batch ends with SELECT @@Identity, so ExecuteScalar returns the identity value
            // generated by the insert. That value is needed as ProductImageID before any locale
            // row can be written.
            const string insertText =
                "INSERT INTO ProductImage (" +
                    "ProductID, RegularImage, LargeImage, ThumbnailImage, SortOrder, IsZoom, IsEnlarge" +
                    ") VALUES (" +
                    "@productID, @RegularImage, @LargeImage, @ThumbnailImage, @SortOrder, @IsZoom, @IsEnlarge" +
                    ");" +
                    "SELECT @@Identity; ";

            // The new identity is stored on item, then each of its locales is inserted.
            string productImageID = DataAccess.DataAccess.ExecuteScalar( insertText,
                DataAccess.DataAccess.CreateParameterString( productID ),
                DataAccess.DataAccess.CreateParameterString( item.RegularImage ),
                DataAccess.DataAccess.CreateParameterString( item.LargeImage ),
                DataAccess.DataAccess.CreateParameterString( item.ThumbnailImage ),
                DataAccess.DataAccess.CreateParameterInt32( item.SortOrder ),
                DataAccess.DataAccess.CreateParameterBool( item.IsZoom ),
                DataAccess.DataAccess.CreateParameterBool( item.IsEnlarge ) );

            item.ProductImageID = productImageID;

            foreach ( ProductImageLocale locale in item.Locales )
            {
                CreateProductImageLocale( productImageID, locale );
            }
        }

        /// <summary>
        /// Rewrites the image row by ProductImageID and then replaces all of its locales. A locale
        /// missing from item.Locales is therefore gone afterwards. Example: stored en and fr rows
        /// with Locales holding only en leave just en.
        /// </summary>
        protected override void Update( string parentID, ProductImage item )
        {
            const string updateText =
                "UPDATE ProductImage SET " +
                "ThumbnailImage = @ThumbnailImage, " +
                " RegularImage = @RegularImage, " +
                " LargeImage = @LargeImage, " +
                " SortOrder = @SortOrder, " +
                " IsZoom = @IsZoom, " +
                " IsEnlarge = @IsEnlarge " +
                " WHERE ProductImageID = @ProductImageID;";

            DataAccess.DataAccess.ExecuteNonQuery( updateText,
                DataAccess.DataAccess.CreateParameterString( item.ThumbnailImage ),
                DataAccess.DataAccess.CreateParameterString( item.RegularImage ),
                DataAccess.DataAccess.CreateParameterString( item.LargeImage ),
                DataAccess.DataAccess.CreateParameterInt32( item.SortOrder ),
                DataAccess.DataAccess.CreateParameterBool( item.IsZoom ),
                DataAccess.DataAccess.CreateParameterBool( item.IsEnlarge ),
                DataAccess.DataAccess.CreateParameterString( item.ProductImageID ) );

            DeleteProductImageLocale( item.ProductImageID );

            foreach ( ProductImageLocale locale in item.Locales )
            {
                CreateProductImageLocale( item.ProductImageID, locale );
            }                
        }

        /// <summary>
        /// Removes the image row first and then all of its locale rows.
        /// </summary>
        protected override void Delete( string parentID, ProductImage item )
        {
            const string deleteText =
                "DELETE FROM ProductImage WHERE ProductImageID = @ProductImageID;";

            DataAccess.DataAccess.ExecuteNonQuery( deleteText,
                DataAccess.DataAccess.CreateParameterString( item.ProductImageID ) );

            DeleteProductImageLocale( item.ProductImageID );
        }

        /// <summary>
        /// Removes only ProductImage rows for the product. Unlike Delete, it does not call
        /// DeleteProductImageLocale for those images.
        /// </summary>
        public void DeleteByProductID( string productID )
        {
            const string deleteText =
                "DELETE FROM ProductImage WHERE ProductID = @ProductID; ";

            DataAccess.DataAccess.ExecuteNonQuery( deleteText,
                DataAccess.DataAccess.CreateParameterString( productID ) );
        }

        /// <summary>
        /// Ordered by SortOrder, so list position follows SortOrder, which DeletePrimaryImage
        /// relies on when it treats 0 as the primary image.
        /// </summary>
        public IEntityList<ProductImage> GetByProductID( string productID )
        {
            DataTable result = new DataTable();
            const string selectText =
                "SELECT " + AllProductImageFields +
                "FROM ProductImage " +
                "WHERE ProductID = @ProductID " +
                "ORDER BY SortOrder;";

            result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productID ) );

            return ConvertTableToList( result );
        }

        /// <summary>
        /// Returns all locales of one image, in query order; an image with none gives an empty
        /// list.
        /// </summary>
        public IEntityList<ProductImageLocale> GetImageLocale( string productImageID )
        {
            DataTable result = new DataTable();
            const string selectText =
                "SELECT " + AllProductImageLocaleFields +
                "FROM ProductImageLocale " +
                "WHERE ProductImageID = @ProductImageID " +
                ";";

            result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productImageID ));

            return ConvertLocaleTableToList( result );
        }

        /// <summary>
        /// Returns the locale for one culture: the first matching row, or null when the image has
        /// no text for that culture.
        /// </summary>
        public ProductImageLocale GetImageLocale( string productImageID, string cultureID )
        {
            DataTable result = new DataTable();
            const string selectText =
                "SELECT " + AllProductImageLocaleFields +
                "FROM ProductImageLocale " +
                "WHERE ProductImageID = @ProductImageID AND CultureID = @CultureID;";

            result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( productImageID ),
                DataAccess.DataAccess.CreateParameterString( cultureID ) );

            IEntityList<ProductImageLocale> imageLocaleList = ConvertLocaleTableToList( result );

            if ( imageLocaleList.Count > 0 )
                return imageLocaleList[ 0 ];
            else
                return null;            
        }

        /// <summary>
        /// Deletes every image whose SortOrder is 0 and moves every other image down by one.
        /// Example: orders 0, 1, 2 become a deletion plus 0 and 1. Each moved image goes through
        /// Update, which also rewrites its locales. The caller's objects are changed in place, and
        /// the deleted image stays in the list that was passed in.
        /// </summary>
        public void DeletePrimaryImage( string productID, IEntityList<ProductImage> productImages )
        {
            foreach ( ProductImage image in productImages )
            {
                if ( image.SortOrder == 0 )
                    Delete( productID, image );
                else
                {
                    image.SortOrder = image.SortOrder - 1;
                    Update( productID, image );
                }

            }
        }

        /// <summary>
        /// Counts every row with this LargeImage path, whichever product owns it. A single match,
        /// including the caller's own image, returns true.
        /// </summary>
        public bool ImageIsUsedByAnotherProduct( string largeFilePath )
        {
            const string selectText =
                       "SELECT " + AllProductImageFields +
                       "FROM ProductImage " +
                       "WHERE LargeImage = @LargeImage; ";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( largeFilePath ) );

            result.PrimaryKey = new DataColumn[] { result.Columns[ "ProductImageID" ] };

            return ( result.Rows.Count > 0 );
        }

        /// <summary>
        /// The threshold is more than one row, so a path used only once, for example by the image
        /// being checked, returns false; two or more rows return true.
        /// </summary>
        public bool IsRegularImageExisting( string regularImagePath )
        {
            const string selectText =
                "SELECT " + AllProductImageFields +
                "FROM ProductImage " +
                "WHERE RegularImage = @RegularImage";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( regularImagePath ) );

            if ( result.Rows.Count > 1 )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same more-than-one rule as the regular-image check, applied to LargeImage; compare
        /// ImageIsUsedByAnotherProduct, which is true at one row.
        /// </summary>
        public bool IsLargeImageExisting( string largeImagePath )
        {
            const string selectText =
                       "SELECT " + AllProductImageFields +
                       "FROM ProductImage " +
                       "WHERE LargeImage = @LargeImage";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( largeImagePath ) );

            if ( result.Rows.Count > 1 )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same more-than-one rule, applied to ThumbnailImage.
        /// </summary>
        public bool IsThumbnailImageExisting( string thumbnailImagePath )
        {
            const string selectText =
                "SELECT " + AllProductImageFields +
                "FROM ProductImage " +
                "WHERE ThumbnailImage = @ThumbnailImage";

            DataTable result = DataAccess.DataAccess.ExecuteSelect( selectText,
                DataAccess.DataAccess.CreateParameterString( thumbnailImagePath ) );

            if ( result.Rows.Count > 1 )
                return true;
            else
                return false;
        }
    }
}
