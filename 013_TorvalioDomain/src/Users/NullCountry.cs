namespace Torvalio.Domain.Users
{
    /// <summary>
    /// Null object for a country code or name that matches no row; Country.Null returns the one
    /// Instance.
    /// </summary>
    public class NullCountry : Country
    {
        private static Country _instance = new NullCountry();

        private NullCountry()
        {
        }

        public static Country Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
