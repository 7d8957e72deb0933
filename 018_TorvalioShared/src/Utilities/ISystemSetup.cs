namespace Torvalio.Shared.Utilities
{
    /// <summary>
    /// Steps a module runs while the application starts: once the application has started, once
    /// the database is reachable, and the check that its encryption key is in place.
    /// </summary>
    public interface ISystemSetup
    {
        void ProcessApplicationStarted();

        void ProcessDatabaseConnected();

        bool EncryptionKeyExists();
    }
}
