// Stand-in for the Unity engine: AssetBundle reading the placeholder bundle files (one component type name a line) as one prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private string[] typeNames;

        /// <summary>Null when the file is missing, as Unity does.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            string[] lines = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToArray();
            return new AssetBundle { name = Path.GetFileNameWithoutExtension(path), typeNames = lines };
        }

        /// <summary>GameObject: one prefab named after the file with the listed components; other types: none.</summary>
        public T[] LoadAllAssets<T>() where T : Object
        {
            if (typeof(T) != typeof(GameObject)) return new T[0];
            GameObject prefab = Engine.CreatePrefab(name);
            foreach (string n in typeNames)
            {
                Type t = FindComponentType(n);
                if (t == null) Debug.LogError($"AssetBundle {name}: no component type named {n}");
                else prefab.AddComponent(t);
            }
            // The authored prefab wires its own components: fill each empty serialized field of such a type.
            foreach (Component c in prefab.components)
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                            f.SetValue(c, prefab.GetComponent(f.FieldType));
            return new[] { (T)(Object)prefab };
        }

        public void Unload(bool unloadAllLoadedObjects) { }

        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        private static Type FindComponentType(string n)
        {
            if (types.TryGetValue(n, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                found = all.FirstOrDefault(x => (x.Name == n || x.FullName == n) && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
                if (found != null) break;
            }
            return types[n] = found;
        }
    }
}
