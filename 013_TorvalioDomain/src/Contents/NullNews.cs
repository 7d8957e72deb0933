/*
 * Null-object News: one shared instance built with Culture.Null. It is returned by News.Null, and
 * its IsNull returns true.
 */
namespace Torvalio.Domain.Contents
{
    public class NullNews : News
    {
        private static News _instance = new NullNews();

        public static News Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private NullNews()
            : base( Culture.Null )
        {
        }
    }
}
