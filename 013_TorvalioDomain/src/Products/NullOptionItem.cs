/*
 * Gives one shared OptionItem placeholder, built with Culture.Null through a private constructor,
 * whose IsNull always reports true.
 */
namespace Torvalio.Domain.Products
{
    public class NullOptionItem : OptionItem
    {
        private NullOptionItem()
            : base( Culture.Null )
        {

        }
        public static OptionItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        private static readonly OptionItem _instance = new NullOptionItem();
    }
}
