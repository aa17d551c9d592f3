// Stand-in for the Realm database (configuration): only the file path of the realm.
using System.IO;

namespace Realms
{
    public class RealmConfiguration
    {
        public string DatabasePath { get; }

        public RealmConfiguration(string path)
        {
            DatabasePath = Path.GetFullPath(path);
        }
    }
}
