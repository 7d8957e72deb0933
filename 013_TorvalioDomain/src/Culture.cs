/*
 * Describes a language culture by ID, name, display name and an enabled flag. It offers
 * Culture.Null as a shared null object and keeps one cached en-US CultureInfo. The configuration
 * readers use Culture.Null.CultureID as the culture for values that do not vary by language.
 */
using System;
using Torvalio.Shared.SystemServices;
using Torvalio.Shared.Utilities;

using System.Globalization;


namespace Torvalio.Domain
{
    [Serializable]
    public class Culture : ICloneable
    {
        /// <summary>
        /// Static, so it is shared by all instances and is not part of the serialized state.
        /// </summary>
        private static CultureInfo _usCultureInfo;
        public const string USCultureName = "en-US";
        /// <summary>
        /// The default URL culture uses the same "en-US" name.
        /// </summary>
        public const string DefaultUrlCultureName = USCultureName;

        //================================================================
        //	Public
        //================================================================

        public Culture()
        {
        }

        /// <summary>
        /// A shallow copy; since every instance field is a string or a bool, setting properties on
        /// the copy does not change the original.
        /// </summary>
        public object Clone()
        {
            Culture retVal = ( Culture ) MemberwiseClone();

            return retVal;
        }

        //================================================================
        //	Static Member
        //================================================================
        public static Culture Null
        {
            get { return NullCulture.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// Built on first access and reused afterwards.
        /// </summary>
        public static CultureInfo USCultureInfo
        {
            get
            {
                if ( _usCultureInfo == null )
                    _usCultureInfo = new CultureInfo( USCultureName );

                return _usCultureInfo;
            }
        }

        //================================================================
        //	Properties
        //================================================================
        private string _cultureID = "0";
        /// <summary>
        /// A new instance starts with culture ID "0", an empty name and display name, and Enabled
        /// set to true.
        /// </summary>
        private string _name = string.Empty;
        private string _displayName = string.Empty;
        private bool _enabled = true;

        public string CultureID
        {
            get { return _cultureID; }
            set
            {
                _cultureID = value;
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
