// Stand-in for the Unity engine: Screen (fullScreen is a flag).
namespace UnityEngine
{
    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }
}
