// Stand-in for the EndlessScroll namespace the app imports but does not use: one placeholder type so the namespace exists.
namespace EndlessScroll
{
    internal static class Placeholder { }
}
