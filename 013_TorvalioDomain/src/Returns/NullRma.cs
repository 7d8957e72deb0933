/*
 * Supplies the one shared Rma meaning "none". The constructor is private, and IsNull answers true
 * instead of Rma's false.
 */
namespace Torvalio.Domain.Returns
{
    public class NullRma : Rma
    {
        private static Rma _instance = new NullRma();

        private NullRma()
        {
        }

        public static Rma Instance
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
