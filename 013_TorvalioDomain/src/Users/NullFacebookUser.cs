namespace Torvalio.Domain.Users
{
    /// <summary>
    /// Null object for a profile that could not be read; callers compare against the one Instance.
    /// </summary>
    public class NullFacebookUser : FacebookUser
    {
        private static FacebookUser _instance = new NullFacebookUser();

        private NullFacebookUser()
        {
        }

        public static FacebookUser Instance
        {
            get { return _instance; }
        }
    }
}
