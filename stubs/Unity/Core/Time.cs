// Stand-in for the Unity engine: Time on the simulated clock (one fixed step of 0.02 s per frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)PlayerLoop.Now;
        public static float deltaTime => PlayerLoop.Step;
        public static float fixedDeltaTime => PlayerLoop.Step;
    }
}
