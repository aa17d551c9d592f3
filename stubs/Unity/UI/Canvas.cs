// Stand-in for the Unity engine: Canvas (the UI root; Behaviour.enabled shows or hides it, state only).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
