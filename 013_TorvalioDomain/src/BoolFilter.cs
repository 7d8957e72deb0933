/*
 * Three-way filter for a boolean field: no filtering, only true, or only false.
 */
namespace Torvalio.Domain
{
    public enum BoolFilter : int
    {
        ShowAll = 0,
        ShowTrue = 1,
        ShowFalse = 2
    }
}
