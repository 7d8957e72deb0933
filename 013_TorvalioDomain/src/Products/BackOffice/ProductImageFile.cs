/*
 * Manages a product image kept as a large source file under Images/Products/Large/, together with
 * the resized copies derived from it: regular, secondary (with a "_s" suffix) and thumbnail. An
 * instance is created either by Load, which reads the large file from disk and falls back to the
 * regular file, or by the public constructor, which is handed an Image. The held _largeImage is
 * the source for every size property and resize. The resize methods write nothing unless the large
 * file already exists on disk, so the large file has to be saved or copied first. Static helpers
 * check whether files exist, report sizes, validate extensions and copy images into the large
 * folder. All paths are kept relative and get a "~/" prefix before IFileManager resolves them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Domain.Products.BackOffice
{
    public class ProductImageFile : IDisposable
    {
        /// <summary>
        /// Thumbnails are drawn into a fixed 70x70 square; SaveThumbnail passes this value as both
        /// width and height.
        /// </summary>
        private const int ThumbnailImageSize = 70;
        /// <summary>
        /// Divisor that GetImageSize uses to turn a byte count into kilobytes.
        /// </summary>
        private const int KiloBytesValue = 1024;
        public const string ThumbnailRelativeDirectory = "Images/Products/Thumbnail/";
        public const string RegularRelativeDirectory = "Images/Products/";
        public const string LargeRelativeDirectory = "Images/Products/Large/";

        private IFileManager _fileManager;
        private string _fileName;
        private Image _largeImage;

        /// <summary>
        /// Accepts an extension with or without a leading dot, in any case, and maps it to an
        /// ImageFormat. Any other extension returns null, including ".tiff", because only ".tif" is
        /// matched. IsValidFileType relies on that null.
        /// </summary>
        private static ImageFormat GetImageFormat( string fileExtension )
        {
            string fileExtensionWithDot = ((fileExtension.StartsWith( "." )) ? fileExtension : "." + fileExtension);

            ImageFormat format = null;

            switch (fileExtensionWithDot.ToLower())
            {
                case ".bmp":
                    format = ImageFormat.Bmp;
                    break;
                case ".gif":
                    format = ImageFormat.Gif;
                    break;
                case ".png":
                    format = ImageFormat.Png;
                    break;
                case ".tif":
                    format = ImageFormat.Tiff;
                    break;
                case ".jpg":
                case ".jpeg":
                    format = ImageFormat.Jpeg;
                    break;
            }

            return format;
        }

        private static bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Trims the path and makes sure it starts with "~/": "Images/Products/a.jpg" becomes
        /// "~/Images/Products/a.jpg", and a path that already has the prefix is returned trimmed.
        /// </summary>
        private static string GetPathWithTilde( string path )
        {
            if (path.Trim().StartsWith( "~/" ))
                return path.Trim();
            else
                return "~/" + path.Trim();
        }

        /// <summary>
        /// Image.FromFile and Bitmap.Save need a full file-system path, so relative paths are
        /// resolved through the file manager.
        /// </summary>
        private string GetLocalPath( string path )
        {
            return _fileManager.GetFullPath( GetPathWithTilde( path ) );
        }

        /// <summary>
        /// Keeps the aspect ratio for a given width. The multiplication happens before the integer
        /// division, so a 800x600 image at width 200 gives 600*200/800 = 150.
        /// </summary>
        private int GetImageHeight( int newImageWidth )
        {
            return _largeImage.Height * newImageWidth / _largeImage.Width;
        }

        private string AppendFileName( string fileName, string suffix )
        {
            return Path.GetFileNameWithoutExtension( fileName ) + suffix + Path.GetExtension( fileName );
        }

        /// <summary>
        /// Prefers the large file and falls back to the regular one. If neither exists, _largeImage
        /// stays null.
        /// </summary>
        private void Initialize()
        {
            if (_fileManager.Exists( GetPathWithTilde( LargeFilePath ) ))
            {
                _largeImage = Image.FromFile( GetLocalPath( LargeFilePath ) );
            }
            else if (_fileManager.Exists( GetPathWithTilde( RegularFilePath ) ))
            {
                _largeImage = Image.FromFile( GetLocalPath( RegularFilePath ) );
            }
        }

        /// <summary>
        /// Fits the image inside maxWidth x maxHeight without enlarging it, keeping the ratio: it
        /// clamps the width first, then the height. For 1000x500 with limits 300x100, the width
        /// clamp gives 300x150, and the height clamp then gives 200x100.
        /// </summary>
        private void ScaleImageSize( int maxWidth, int maxHeight, out int finalWidth, out int finalHeight )
        {
            int tempWidth;
            int tempHeight;

            if (_largeImage.Width > maxWidth)
            {
                tempWidth = maxWidth;
                tempHeight = tempWidth * _largeImage.Height / _largeImage.Width;
            }
            else
            {
                tempWidth = _largeImage.Width;
                tempHeight = _largeImage.Height;
            }

            if (tempHeight > maxHeight)
            {
                finalHeight = maxHeight;
                finalWidth = tempWidth * finalHeight / tempHeight;
            }
            else
            {
                finalWidth = tempWidth;
                finalHeight = tempHeight;
            }
        }

        private void SaveSmallImage( string pathFileSave, int maxWidth, int maxHeight )
        {
            // Nothing is written unless the large file is on disk, even when _largeImage came from
            // the constructor.
            if (!_fileManager.Exists( GetPathWithTilde( LargeFilePath ) )) return;
            // The bitmap is exactly the target size and the whole image is stretched into it, so
            // the aspect ratio survives only when the caller passes proportional dimensions.
            using (Bitmap bitmap = new Bitmap( maxWidth, maxHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb ))
            {
                using (Graphics graphic = Graphics.FromImage( bitmap ))
                {
                    graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    Rectangle rectangle = new Rectangle( 0, 0, maxWidth, maxHeight );
                    SolidBrush black_brush = new SolidBrush( Color.White );

                    graphic.DrawImage( _largeImage, rectangle );

                    // The encoder is chosen from the large file's extension. GIF sources are
                    // written with the PNG encoder under the same target path; other formats keep
                    // their own encoder.
                    if (GetImageFormat( Path.GetExtension( LargeFilePath ) ) == ImageFormat.Gif)
                        bitmap.Save( GetLocalPath( pathFileSave ), ImageFormat.Png );
                    else
                        bitmap.Save( GetLocalPath( pathFileSave ), GetImageFormat( Path.GetExtension( LargeFilePath ) ) );

                    bitmap.Dispose();
                    graphic.Dispose();
                }
            }
        }

        /// <summary>
        /// Resolves both paths to full paths and returns true when the image path contains the
        /// large directory's path as a substring.
        /// </summary>
        private static bool IsImagePathInLargeDirectory( IFileManager fileManager, string imagePath )
        {
            string tempImagePath = fileManager.GetFullPath( GetPathWithTilde( imagePath ) );
            string tempLargeImgDirPath = fileManager.GetFullPath( GetPathWithTilde( LargeRelativeDirectory ) );

            return tempImagePath.Contains( tempLargeImgDirPath );
        }

        private ProductImageFile( IFileManager fileManager, string fileName )
        {
            _fileManager = fileManager;
            _fileName = fileName;
        }

        /// <summary>
        /// Wraps an image the caller has already loaded; Dispose later disposes this image as well.
        /// </summary>
        public ProductImageFile( IFileManager fileManager, string fileName, Image largeImage )
        {
            _fileManager = fileManager;
            _fileName = fileName;
            _largeImage = largeImage;
        }

        /// <summary>
        /// The secondary image sits in the regular directory with "_s" inserted before the
        /// extension, so "shoe.jpg" gives "Images/Products/shoe_s.jpg".
        /// </summary>
        public string SecondaryFilePath
        {
            get { return RegularRelativeDirectory + AppendFileName( _fileName, "_s" ); }
        }

        public string ThumbnailFilePath
        {
            get { return ThumbnailRelativeDirectory + _fileName; }
        }

        public string RegularFilePath
        {
            get { return RegularRelativeDirectory + _fileName; }
        }

        public string LargeFilePath
        {
            get { return LargeRelativeDirectory + _fileName; }
        }

        public int LargeImageWidth
        {
            get { return _largeImage.Width; }
        }

        public int LargeImageHeight
        {
            get { return _largeImage.Height; }
        }

        /// <summary>
        /// The file name is appended directly to the "~/" directory path, so it must be a bare file
        /// name without a leading slash.
        /// </summary>
        public static bool IsImageInLargeDirectory( IFileManager fileManager, string imageFilename )
        {
            string path = GetPathWithTilde( LargeRelativeDirectory );

            return fileManager.Exists( path + imageFilename );
        }

        public static bool IsImageInRegularDirectory( IFileManager fileManager, string imageFilename )
        {
            string path = GetPathWithTilde( RegularRelativeDirectory );

            return fileManager.Exists( path + imageFilename );
        }

        public static bool IsImageInThumbnailDirectory( IFileManager fileManager, string imageFilename )
        {
            string path = GetPathWithTilde( ThumbnailRelativeDirectory );

            return fileManager.Exists( path + imageFilename );
        }

        /// <summary>
        /// The only way to get an instance whose image is read from disk; the private constructor
        /// leaves _largeImage unset until Initialize runs.
        /// </summary>
        public static ProductImageFile Load( IFileManager fileManager, string fileName )
        {
            ProductImageFile productImageFile = new ProductImageFile( fileManager, fileName );

            productImageFile.Initialize();
            return productImageFile;
        }

        /// <summary>
        /// Only the extension is checked, not the file's content.
        /// </summary>
        public static bool IsValidFileType( string fileName )
        {
            string fileExtension = Path.GetExtension( fileName );

            return GetImageFormat( fileExtension ) != null;
        }

        /// <summary>
        /// Returns 0 for a missing file. The result is whole kilobytes rounded down by integer
        /// division, so 2047 bytes gives 1.
        /// </summary>
        public static int GetImageSize( IFileManager fileManager, string relativeFilePath )
        {
            if (!fileManager.Exists( GetPathWithTilde( relativeFilePath ) )) return 0;

            return (int)fileManager.GetFileSize( GetPathWithTilde( relativeFilePath ) ) / KiloBytesValue;
        }

        /// <summary>
        /// Copies the image into the large directory unless it already resolves there, deleting any
        /// file of the same name first. In both cases it returns the relative large path, so
        /// "Images/Upload/a.png" yields "Images/Products/Large/a.png".
        /// </summary>
        public static string CopyToLargeImageFolder( IFileManager fileManager, string imagePath )
        {
            if (!IsImagePathInLargeDirectory( fileManager, imagePath ))
            {
                string targetPath = GetPathWithTilde( LargeRelativeDirectory + Path.GetFileName( imagePath ) );

                if (fileManager.Exists( targetPath ))
                {
                    fileManager.Delete( targetPath );
                }

                fileManager.Copy( GetPathWithTilde( imagePath ), targetPath );
            }

            return LargeRelativeDirectory + Path.GetFileName( imagePath );
        }

        /// <summary>
        /// Releases the held image, including one that was passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            if (_largeImage != null)
                _largeImage.Dispose();
        }

        /// <summary>
        /// Writes the held image to LargeFilePath. This file must exist before the resize methods
        /// will produce anything.
        /// </summary>
        public void SaveLargeImage()
        {
            _largeImage.Save( GetLocalPath( LargeFilePath ) );
        }

        /// <summary>
        /// The target width comes from the RegularImageWidth setting, and the matching height keeps
        /// the ratio, so ScaleImageSize mainly prevents upscaling. With a setting of 400 and a
        /// 200x100 image, the limits become 400x200 and the output stays 200x100.
        /// </summary>
        public void SaveRegular()
        {
            int newWidth = DataAccessContext.Configurations.GetIntValue( "RegularImageWidth" );
            int newHeight = GetImageHeight( newWidth );
            int finalWidth;
            int finalHeight;

            ScaleImageSize( newWidth, newHeight, out finalWidth, out finalHeight );
            SaveSmallImage( RegularFilePath, finalWidth, finalHeight );
        }

        /// <summary>
        /// Every image is stretched into the 70x70 square, so non-square images are distorted.
        /// </summary>
        public void SaveThumbnail()
        {
            SaveSmallImage( ThumbnailFilePath, ThumbnailImageSize, ThumbnailImageSize );
        }

        /// <summary>
        /// Same sizing as SaveRegular, but it uses the SecondaryImageWidth setting and writes to
        /// the "_s" path.
        /// </summary>
        public void SaveSecondary()
        {
            int newWidth = DataAccessContext.Configurations.GetIntValue( "SecondaryImageWidth" );
            int newHeight = GetImageHeight( newWidth );
            int finalWidth;
            int finalHeight;

            ScaleImageSize( newWidth, newHeight, out finalWidth, out finalHeight );
            SaveSmallImage( SecondaryFilePath, finalWidth, finalHeight );
        }
    }
}
