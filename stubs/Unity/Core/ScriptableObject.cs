// Stand-in for the Unity engine: ScriptableObject, a data asset made with CreateInstance (Awake/OnEnable called on creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            Cloner.FillSerializedDefaults(so);
            PlayerLoop.Send(so, "Awake");
            PlayerLoop.Send(so, "OnEnable");
            return so;
        }
    }
}
