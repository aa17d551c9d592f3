// Stand-in for the Unity engine: UnityEngine.Rendering and UnityEngine.SocialPlatforms, which src only imports (one real type each so the namespaces exist).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }
}
