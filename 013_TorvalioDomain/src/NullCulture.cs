namespace Torvalio.Domain
{
    /// <summary>
    /// Null object for a missing culture; Culture.Null returns the one Instance.
    /// </summary>
    public class NullCulture : Culture
    {
        private static Culture _instance = new NullCulture();

        private NullCulture()
        {
        }

        public static Culture Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
