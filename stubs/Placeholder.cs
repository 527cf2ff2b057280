// Stand-in assembly: Android, Firebase, Google Play services and other outside libraries that
// no registry serves here are stood in for by the files of this folder.
namespace Stubs
{
    internal static class StandIn
    {
    }
}
