/*
 * A content menu node with an ID and an enabled flag, plus a static test for whether a menu ID is
 * one of the root menus. ContentMenu.Null gives a shared NullContentMenu for use in place of null.
 */
using System;
using System.Security;

namespace Torvalio.Domain.Contents
{
    public class ContentMenu : ICloneable
    {
        #region Private Fields

        private const int RootContentMenuID = 4;

        /// <summary>
        /// Starts as the string "0".
        /// </summary>
        private string _contentMenuID = "0";

        private bool _isEnabled = true;
        #endregion

        #region Constructor

        public ContentMenu()
        {
        }

        #endregion

        #region Public Properties

        public static ContentMenu Null
        {
            get { return NullContentMenu.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ContentMenuID
        {
            get { return _contentMenuID; }
            set { _contentMenuID = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        #endregion

        /// <summary>
        /// Both fields are a string and a bool, so the shallow copy is independent.
        /// </summary>
        public object Clone()
        {
            ContentMenu clone = ( ContentMenu )MemberwiseClone();
            return clone;
        }

        /// <summary>
        /// An ID is a root when it is "1" or equals the configured TopContentMenu, LeftContentMenu
        /// or RightContentMenu value, checked in that order. Matching is exact string equality, so
        /// "01" does not match "1". Each call may read up to three configuration values.
        /// </summary>
        public static bool IsRootMenuID( string contentMenuID )
        {
            if ( contentMenuID == "1" )
                return true;

            if ( DataAccessContext.Configurations.GetValue( "TopContentMenu" ) == contentMenuID )
                return true;

            if ( DataAccessContext.Configurations.GetValue( "LeftContentMenu" ) == contentMenuID )
                return true;

            if ( DataAccessContext.Configurations.GetValue( "RightContentMenu" ) == contentMenuID )
                return true;

            return false;
        }

    }

}
