// Stand-in for the Unity engine: the attributes src uses (inspector and asset-menu markers; SerializeField steers Instantiate's copy).
using System;

namespace UnityEngine
{
    /// <summary>Any member may carry it (Fusion's [Networked, SerializeField] properties): a property's backing field is then copied too.</summary>
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.Scripting
{
    /// <summary>Keeps a member from being stripped by the linker (nothing to do here).</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute { }
}
