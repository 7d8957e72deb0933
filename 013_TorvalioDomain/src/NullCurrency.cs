namespace Torvalio.Domain
{
    /// <summary>
    /// Null object for a missing currency; Currency.Null returns the one Instance.
    /// </summary>
    public class NullCurrency : Currency
    {
        private static Currency _instance = new NullCurrency();

        private NullCurrency()
        {
        }

        public static Currency Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
