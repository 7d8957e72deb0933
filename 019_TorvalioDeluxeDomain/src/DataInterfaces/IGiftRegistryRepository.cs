namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IGiftRegistryRepository
    {
    }
}
