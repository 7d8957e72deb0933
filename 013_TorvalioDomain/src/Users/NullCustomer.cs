namespace Torvalio.Domain.Users
{
    /// <summary>
    /// Null object for "no customer" (a guest, or an ID that matches no row); Customer.Null returns
    /// the one Instance. Its CustomerID is "0", the ID given to orders placed without an account.
    /// </summary>
    public class NullCustomer : Customer
    {
        private static Customer _instance = new NullCustomer();

        private NullCustomer()
        {
        }

        public static Customer Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
