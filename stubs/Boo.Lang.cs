// Stand-in for the UnityScript runtime's Boo.Lang, not Boo itself: only what the game's scripts call.
namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) => lhs + rhs;
    }
}
