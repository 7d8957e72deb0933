/*
 * Supplies the one shared RmaAction meaning "none". Its constructor is private, and IsNull is
 * overridden to answer true.
 */
namespace Torvalio.Domain.Returns
{
    public class NullRmaAction : RmaAction
    {
        private static RmaAction _instance = new NullRmaAction();

        private NullRmaAction()
        {
        }

        public static RmaAction Instance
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
