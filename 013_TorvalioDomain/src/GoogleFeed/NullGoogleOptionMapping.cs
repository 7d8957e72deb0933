/*
 * Shared null-object GoogleOptionMapping whose IsNull returns true; GoogleOptionMapping.Null hands
 * out this single instance.
 */
namespace Torvalio.Domain.GoogleFeed
{
    public class NullGoogleOptionMapping : GoogleOptionMapping
    {
        private static GoogleOptionMapping _instance = new NullGoogleOptionMapping();

        /// <summary>
        /// Private, so the static instance is the only one.
        /// </summary>
        private NullGoogleOptionMapping()
        { }

        public static GoogleOptionMapping Instance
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
