/*
 * Holds a help text under a key name, together with a default culture. It also supplies one shared
 * null object through Help.Null, so callers can test IsNull instead of checking for a null
 * reference. NullHelp makes that object with Culture.Null and an empty key and text.
 */
using System;

namespace Torvalio.Domain.Configurations
{
    public class Help:ICloneable
    {
        //================================================================
        //  Public         
        //================================================================
        public Help ( Culture defaultCulture )
        {            
            _defaultCulture = defaultCulture;
        }        

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the DefaultCulture reference is shared with the
        /// original; cloning Help.Null gives another NullHelp whose IsNull is true but which is not
        /// the Instance object.
        /// </summary>
        public object Clone()
        {
            Help retVal = ( Help ) MemberwiseClone();

            return retVal;
        }

        //================================================================
        //  Static Properties         
        //================================================================
        public static Help Null
        {
            get { return NullHelp.Instance; }            
        }

        /// <summary>
        /// Virtual so that NullHelp can report true; ordinary instances report false.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        //================================================================
        //  Properties         
        //================================================================
        public string KeyName
        {
            get { return _keyName; }
            set { _keyName = value; }
        }

        public string HelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        //================================================================
        //  Private         
        //================================================================
        private Culture _defaultCulture;
        private string _keyName = string.Empty;
        private string _helpText = string.Empty;
    }

    /// <summary>
    /// The private constructor and static field make Instance the only NullHelp created, apart from
    /// copies made by Clone.
    /// </summary>
    public class NullHelp : Help
    {
        private static Help _instance = new NullHelp();

        private NullHelp()
            : base( Culture.Null )
        {
        }

        public static Help Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Lets callers tell the shared null object from real help entries without comparing
        /// references.
        /// </summary>
        public override bool IsNull
        {
            get { return true; }
        }
    }
}
