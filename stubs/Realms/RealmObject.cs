// Stand-in for the Realm database (object model): plain objects; a realm marks them invalid when removed.
using System.Text.Json.Serialization;

namespace Realms
{
    public abstract class RealmObjectBase
    {
        /// <summary>False once the object was removed from its realm; unmanaged objects are valid.</summary>
        [JsonIgnore] public bool IsValid { get; internal set; } = true;
    }

    /// <summary>A top-level stored object.</summary>
    public class RealmObject : RealmObjectBase { }

    /// <summary>An object stored inside its parent object (saved with it).</summary>
    public class EmbeddedObject : RealmObjectBase { }
}
