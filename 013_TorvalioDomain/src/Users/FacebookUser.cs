namespace Torvalio.Domain.Users
{
    /// <summary>
    /// The profile a social sign-up reads from the sign-in service to fill a new customer's
    /// details; fields the profile lacks stay empty.
    /// </summary>
    public class FacebookUser
    {
        public string UserID = string.Empty;
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public string Email = string.Empty;
        public string City = string.Empty;
        public string Country = string.Empty;
        public string Company = string.Empty;
    }
}
