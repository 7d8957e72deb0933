/*
 * Shared null-object GoogleFeedTag whose IsNull returns true; GoogleFeedTag.Null hands out this
 * single instance.
 */
namespace Torvalio.Domain.GoogleFeed
{
    public class NullGoogleFeedTag : GoogleFeedTag
    {
        private static GoogleFeedTag _instance = new NullGoogleFeedTag();

        /// <summary>
        /// Private, so the static instance is the only one.
        /// </summary>
        private NullGoogleFeedTag()
        { }

        public static GoogleFeedTag Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
