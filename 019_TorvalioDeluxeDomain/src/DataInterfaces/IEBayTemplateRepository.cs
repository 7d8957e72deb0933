namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    /// <summary>
    /// Declares no members, so it offers no calls of its own.
    /// </summary>
    public interface IEBayTemplateRepository
    {
    }
}
