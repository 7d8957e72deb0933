/*
 * Maps the US English and Thai culture names to their IDs, asking the domain culture repository
 * again on every property read.
 */
using Torvalio.Domain;

namespace Torvalio.WebAppLib
{
    public static class CultureIDs
    {
        public static string English
        {
            get
            {
                return DataAccessContext.CultureRepository.GetIDByName( "en-US" );
            }
        }

        public static string Thai
        {
            get
            {
                return DataAccessContext.CultureRepository.GetIDByName( "th-TH" );
            }
        }
    }
}
