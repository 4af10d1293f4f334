// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): no real account or network. The game only imports
// the namespaces so far; ProfileManager will add the FB members it calls, and MiniJSON's Json has no caller.
namespace Facebook.Unity
{
    public static class FB { }
}

namespace Facebook.MiniJSON
{
    public static class Json { }
}
