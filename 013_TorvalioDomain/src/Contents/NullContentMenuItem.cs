/*
 * Null-object ContentMenuItem: one shared instance built with Culture.Null. It is returned by
 * ContentMenuItem.Null, and its IsNull returns true.
 */
namespace Torvalio.Domain.Contents
{
    public class NullContentMenuItem : ContentMenuItem
    {
        private static ContentMenuItem _instance = new NullContentMenuItem();

        public static ContentMenuItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private NullContentMenuItem()
            : base( Culture.Null )
        {
        }
    }
}
