/*
 * Looks up a membership user by name; that user can be unlocked, reset or password-checked.
 */
namespace Torvalio.Shared.Domain.SystemServices
{
    public interface IMembership
    {
        IMembershipUser GetUser( string userName );
    }

    public interface IMembershipUser
    {
        void UnlockUser();
        string ResetPassword();

        bool VerifyPassword( string password );
    }
}
