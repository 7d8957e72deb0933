namespace Torvalio.Domain.Users
{
    /// <summary>
    /// Null object for a missing admin; Admin.Null returns the one Instance.
    /// </summary>
    public class NullAdmin : Admin
    {
        private static Admin _instance = new NullAdmin();

        private NullAdmin()
        {
        }

        public static Admin Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
