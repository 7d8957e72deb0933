/*
 * Extends the image control so an oversized local image is limited to a maximum width or height.
 * An empty ImageUrl falls back to DefaultImageUrl. On PreRender, the control either sizes the
 * current ImageUrl through SetUpImage or substitutes the default image. SetUpImage maps the URL to
 * a server file and reads its pixel size with System.Drawing. It then sets at most one of Width or
 * Height. Maximum values count only when they are given in pixels.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Torvalio.WebUI.ServerControls
{
    [ToolboxData( "<{0}:Image runat=server></{0}:Image>" )]
    [DefaultProperty( "ImageUrl" )]
    public class Image : System.Web.UI.WebControls.Image
    {
        #region Public Properties

        public Unit MaximumWidth
        {
            get
            {
                if ( ViewState["MaximumWidth"] != null ) return (Unit) ViewState["MaximumWidth"];
                return Unit.Empty;
            }
            set { ViewState["MaximumWidth"] = value; }
        }

        public Unit MaximumHeight
        {
            get
            {
                if ( ViewState["MaximumHeight"] != null ) return (Unit) ViewState["MaximumHeight"];
                return Unit.Empty;
            }
            set { ViewState["MaximumHeight"] = value; }
        }

        public string DefaultImageUrl
        {
            get
            {
                if ( ViewState["DefaultImageUrl"] != null ) return (string) ViewState["DefaultImageUrl"];
                return String.Empty;
            }
            set { ViewState["DefaultImageUrl"] = value; }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Only a non-empty pixel Unit counts as a limit. Percent or em limits are ignored because
        /// they cannot be compared with the bitmap's pixel size.
        /// </summary>
        private bool IsMaximumWidthValid()
        {
            return !MaximumWidth.IsEmpty && MaximumWidth.Type == UnitType.Pixel;
        }

        private bool IsMaximumHeightValid()
        {
            return !MaximumHeight.IsEmpty && MaximumHeight.Type == UnitType.Pixel;
        }

        private void SetUpImage()
        {
            if ( !String.IsNullOrEmpty( ImageUrl ) )
            {
                if ( IsMaximumWidthValid() || IsMaximumHeightValid() )
                {
                    // Nothing is changed unless the mapped path exists on disk, so a missing file
                    // renders with its sizes untouched.
                    if ( System.IO.File.Exists( HttpContext.Current.Server.MapPath( ImageUrl ) ) )
                    {
                        using ( var bitmap = new System.Drawing.Bitmap( HttpContext.Current.Server.MapPath( ImageUrl ) ) )
                        {
                            // When both limits are set and both are exceeded, the aspect ratios
                            // decide which side to cap.
                            if ( IsMaximumWidthValid() && IsMaximumHeightValid() && bitmap.Width > MaximumWidth.Value &&
                                 bitmap.Height > MaximumHeight.Value )
                            {
                                double actual = bitmap.Width / ( (double) (bitmap.Height) );
                                double allowable = MaximumWidth.Value / MaximumHeight.Value;

                                // For example, an 800x400 bitmap with limits of 200x200 gives
                                // actual 2.0, which is greater than allowable 1.0, so Width is
                                // capped at 200. A 300x600 bitmap gives 0.5, so Height is capped
                                // instead.
                                if ( actual > allowable )
                                {
                                    Width = MaximumWidth;
                                }

                                else
                                {
                                    Height = MaximumHeight;
                                }
                            }

                            else
                            {
                                // In this branch at most one valid limit is exceeded. Width is
                                // tried first, and an image within its limits keeps its size.
                                if ( IsMaximumWidthValid() && bitmap.Width > MaximumWidth.Value )
                                {
                                    Width = MaximumWidth;
                                }
                                else if ( IsMaximumHeightValid() && bitmap.Height > MaximumHeight.Value )
                                {
                                    Height = MaximumHeight;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        #endregion

        #region Event Functions

        /// <summary>
        /// The fallback image is assigned without going through SetUpImage, so the maximum sizes
        /// are not applied to it.
        /// </summary>
        protected void Control_PreRender( Object sender, EventArgs e )
        {
            if ( !String.IsNullOrEmpty( ImageUrl ) )
            {
                SetUpImage();
            }
            else
            {
                if ( !String.IsNullOrEmpty( DefaultImageUrl ) )
                {
                    ImageUrl = DefaultImageUrl;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Hooking PreRender here means sizing uses whatever ImageUrl page code has set by the end
        /// of load and event handling.
        /// </summary>
        public Image()
        {
            PreRender += new EventHandler( Control_PreRender );
        }

        #endregion
    }
}
