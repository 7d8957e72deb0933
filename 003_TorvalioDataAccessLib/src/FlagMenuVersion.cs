/*
 * Names four menu variants; ShowAll, being first, is the enum's default value.
 */
namespace Torvalio.DataAccessLib
{
    public enum FlagMenuVersion { ShowAll, Free, Lite, Classic }
}
