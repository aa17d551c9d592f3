// Stand-in for the Unity engine: Screen (a fixed 1920x1080 window; fullScreen is a flag).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
    }
}
