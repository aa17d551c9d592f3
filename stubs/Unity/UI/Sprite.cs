// Stand-in for the Unity engine: Sprite (a named image asset; no pixels).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
