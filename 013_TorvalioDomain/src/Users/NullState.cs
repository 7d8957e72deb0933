namespace Torvalio.Domain.Users
{
    /// <summary>
    /// Null object for a country and state code pair that matches no row; State.Null returns the
    /// one Instance.
    /// </summary>
    public class NullState : State
    {
        private static State _instance = new NullState();

        private NullState()
        {
        }

        public static State Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
