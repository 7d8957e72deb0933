/*
 * Describes one action that a return request can name: an ID, a display name and an enabled flag.
 * Rma refers to it by RmaActionID. Null and IsNull give a shared placeholder, and Clone copies it.
 */
using System;

namespace Torvalio.Domain.Returns
{
    public class RmaAction : ICloneable
    {
        private string _rmaActionID = "0";
        private string _name = string.Empty;
        /// <summary>
        /// A new action starts disabled until IsEnabled is set.
        /// </summary>
        private bool _isEnabled = false;

        public RmaAction()
        {

        }

        public string RmaActionID
        {
            get
            {
                return _rmaActionID;
            }
            set
            {
                _rmaActionID = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled; 
            }
            set
            {
                _isEnabled = value;
            }
        }

        public static RmaAction Null
        {
            get
            {
                return NullRmaAction.Instance;
            }
        }

        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// MemberwiseClone copies the ID, the name and the flag. Edits to the copy do not change
        /// the source.
        /// </summary>
        public object Clone()
        {
            RmaAction copy = (RmaAction) MemberwiseClone();
            return copy;
        }
    }
}
