// Stand-in for the Realm database (configuration): only the file path of the realm.
using System.IO;

namespace Realms
{
    public class RealmConfiguration
    {
        public string DatabasePath { get; }

        /// <summary>Without a path the realm is "default.realm" in the working folder.</summary>
        public RealmConfiguration(string optionalPath = null)
        {
            DatabasePath = Path.GetFullPath(optionalPath ?? "default.realm");
        }
    }
}
