/*
 * Shared null-object GoogleSpecMapping whose IsNull returns true; GoogleSpecMapping.Null hands out
 * this single instance.
 */
namespace Torvalio.Domain.GoogleFeed
{
    public class NullGoogleSpecMapping : GoogleSpecMapping
    {
        private static GoogleSpecMapping _instance = new NullGoogleSpecMapping();

        /// <summary>
        /// Private, so the static instance is the only one.
        /// </summary>
        private NullGoogleSpecMapping()
        { }

        public static GoogleSpecMapping Instance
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
