// Stand-in for the Realm database (schema attributes): markers read by the stand-in when it saves and loads objects.
using System;

namespace Realms
{
    /// <summary>Stores a property (or class) under another name; the stand-in uses it as the JSON name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class MapToAttribute : Attribute
    {
        public string Mapping { get; }
        public MapToAttribute(string mapping) { Mapping = mapping; }
    }

    /// <summary>The property whose value identifies an object (Find, Add with update).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    /// <summary>Keeps members from being stripped by a linker; no effect here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
