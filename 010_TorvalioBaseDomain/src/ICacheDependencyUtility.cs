/*
 * Exposes one read-only flag saying whether watched data has changed.
 */
namespace Torvalio.Base.Domain
{
    public interface ICacheDependencyUtility
    {
        bool getHasChanged
        {
            get;
        }
    }
}
