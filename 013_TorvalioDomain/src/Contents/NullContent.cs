/*
 * A single shared Content whose IsNull is true, returned by Content.Null.
 */
using System;

namespace Torvalio.Domain.Contents
{
    /// <summary>
    /// Object type returned when null is found
    /// </summary>
    public class NullContent : Content
    {
        #region Private Fields

        /// <summary>
        /// Created once during static initialisation. The private constructor prevents any other
        /// instance.
        /// </summary>
        private static Content _instance = new NullContent();
        #endregion

        #region Constructor

        /// <summary>
        /// Supplies a new Culture because Content has no parameterless constructor.
        /// </summary>
        private NullContent()
            : base( new Culture() )
        {
        }
        #endregion

        #region Public Methods

        public static Content Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
        #endregion
    }
}
