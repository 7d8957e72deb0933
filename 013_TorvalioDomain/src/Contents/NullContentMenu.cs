/*
 * Null-object ContentMenu: one shared instance whose IsNull returns true, created through a
 * private parameterless constructor.
 */
namespace Torvalio.Domain.Contents
{
    public class NullContentMenu : ContentMenu
    {
        private static ContentMenu _instance = new NullContentMenu();

        public static ContentMenu Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private NullContentMenu()
        {
        }
    }
}
