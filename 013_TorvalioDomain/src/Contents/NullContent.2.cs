/*
 * Null-object Content: one shared instance built with Culture.Null whose IsNull returns true. Its
 * private constructor prevents any other instance.
 */
namespace Torvalio.Domain.Contents
{
    public class NullContent : Content
    {
        private static Content _instance = new NullContent();

        public static Content Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private NullContent()
            : base( Culture.Null )
        {
        }
    }
}
