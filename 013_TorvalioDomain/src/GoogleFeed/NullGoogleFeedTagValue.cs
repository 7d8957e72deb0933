/*
 * Shared null-object GoogleFeedTagValue whose IsNull returns true; GoogleFeedTagValue.Null hands
 * out this single instance.
 */
namespace Torvalio.Domain.GoogleFeed
{
    public class NullGoogleFeedTagValue : GoogleFeedTagValue
    {
        private static GoogleFeedTagValue _instance = new NullGoogleFeedTagValue();

        /// <summary>
        /// Private, so the static instance is the only one.
        /// </summary>
        private NullGoogleFeedTagValue()
        { }

        public static GoogleFeedTagValue Instance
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
