// Stand-in for the Realm database (Realm): objects kept in memory and saved to the realm's file as JSON after each write, so a new process sees them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using MongoDB.Bson;

namespace Realms
{
    /// <summary>
    /// One realm per file in a process: a second GetInstance of the same file returns the same realm
    /// while the file is the one it last read or wrote. The file holds one JSON array per class
    /// (named by the class, or its MapTo), and each property under its MapTo name.
    /// Writes run at once; a write that throws is neither saved nor rolled back in memory.
    /// </summary>
    public class Realm
    {
        private static readonly Dictionary<string, Realm> open = new Dictionary<string, Realm>();
        private static readonly JsonSerializerOptions jsonOptions = CreateJsonOptions();

        /// <summary>Saved classes not asked for yet, kept as JSON so saving writes them back.</summary>
        private readonly Dictionary<string, JsonNode> unread = new Dictionary<string, JsonNode>();
        private readonly Dictionary<Type, IList> objects = new Dictionary<Type, IList>();
        private DateTime? fileStamp;
        private bool inWrite;

        private readonly RealmConfiguration config;

        private Realm(RealmConfiguration config)
        {
            this.config = config;
            if (File.Exists(config.DatabasePath))
            {
                JsonObject root = JsonNode.Parse(File.ReadAllText(config.DatabasePath)).AsObject();
                foreach (KeyValuePair<string, JsonNode> pair in root)
                {
                    unread[pair.Key] = pair.Value?.DeepClone();
                }
            }
            fileStamp = Stamp(config.DatabasePath);
        }

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            config = config ?? new RealmConfiguration();
            lock (open)
            {
                if (open.TryGetValue(config.DatabasePath, out Realm realm) && realm.fileStamp == Stamp(config.DatabasePath))
                {
                    return realm;
                }
                realm = new Realm(config);
                open[config.DatabasePath] = realm;
                return realm;
            }
        }

        /// <summary>Every stored object of the class; the query reads the live collection.</summary>
        public IQueryable<T> All<T>() where T : RealmObject => Objects<T>().AsQueryable();

        /// <summary>The stored object with this primary key, or null.</summary>
        public T Find<T>(ObjectId? primaryKey) where T : RealmObject
        {
            PropertyInfo key = PrimaryKeyOf(typeof(T));
            if (key == null) throw new ArgumentException(typeof(T).Name + " has no primary key");
            return primaryKey == null ? null : Objects<T>().FirstOrDefault(o => Equals(key.GetValue(o), primaryKey.Value));
        }

        /// <summary>
        /// Stores the object (inside Write). With update, an object whose primary key is already
        /// stored is copied into the stored one, which is returned.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            EnsureInWrite();
            List<T> list = Objects<T>();
            if (list.Contains(obj)) return obj;
            PropertyInfo key = PrimaryKeyOf(typeof(T));
            T stored = key == null ? null : list.FirstOrDefault(o => Equals(key.GetValue(o), key.GetValue(obj)));
            if (stored != null)
            {
                if (!update) throw new InvalidOperationException($"A {typeof(T).Name} with primary key {key.GetValue(obj)} is already stored");
                CopyValues(obj, stored);
                return stored;
            }
            obj.IsValid = true;
            list.Add(obj);
            return obj;
        }

        /// <summary>Deletes a stored object (inside Write); it is no longer valid.</summary>
        public void Remove(RealmObject obj)
        {
            EnsureInWrite();
            if (obj == null || !objects.TryGetValue(obj.GetType(), out IList list) || !list.Contains(obj))
            {
                throw new ArgumentException("The object is not stored in this realm");
            }
            list.Remove(obj);
            obj.IsValid = false;
        }

        /// <summary>Runs the changes, then saves the realm's file.</summary>
        private void Write(Action action)
        {
            if (inWrite) throw new InvalidOperationException("The realm is already in a write transaction");
            inWrite = true;
            try
            {
                action();
            }
            finally
            {
                inWrite = false;
            }
            Save();
        }

        /// <summary>Runs the write at once; the returned task is already complete.</summary>
        public Task WriteAsync(Action action)
        {
            Write(action);
            return Task.CompletedTask;
        }

        private List<T> Objects<T>() where T : RealmObject
        {
            if (objects.TryGetValue(typeof(T), out IList list)) return (List<T>)list;
            List<T> loaded = null;
            if (unread.Remove(SchemaName(typeof(T)), out JsonNode node) && node != null)
            {
                loaded = node.Deserialize<List<T>>(jsonOptions);
            }
            loaded = loaded ?? new List<T>();
            objects[typeof(T)] = loaded;
            return loaded;
        }

        private void Save()
        {
            JsonObject root = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> pair in unread)
            {
                root[pair.Key] = pair.Value?.DeepClone();
            }
            foreach (KeyValuePair<Type, IList> pair in objects)
            {
                root[SchemaName(pair.Key)] = JsonSerializer.SerializeToNode(pair.Value, pair.Value.GetType(), jsonOptions);
            }
            string path = config.DatabasePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToJsonString(jsonOptions));
            File.Move(temp, path, true);
            fileStamp = Stamp(path);
        }

        private void EnsureInWrite()
        {
            if (!inWrite) throw new InvalidOperationException("Cannot change the realm outside a write transaction");
        }

        private static DateTime? Stamp(string path) => File.Exists(path) ? File.GetLastWriteTimeUtc(path) : (DateTime?)null;

        private static string SchemaName(Type type) => type.GetCustomAttribute<MapToAttribute>()?.Mapping ?? type.Name;

        private static PropertyInfo PrimaryKeyOf(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));

        /// <summary>Copies every stored property; getter-only lists get the source's items.</summary>
        private static void CopyValues(object from, object to)
        {
            foreach (PropertyInfo property in to.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.DeclaringType == typeof(RealmObjectBase) || property.GetIndexParameters().Length > 0) continue;
                object value = property.GetValue(from);
                if (property.SetMethod != null && property.SetMethod.IsPublic)
                {
                    property.SetValue(to, value);
                }
                else if (property.GetValue(to) is IList target && value is IList source && !ReferenceEquals(target, source))
                {
                    List<object> items = source.Cast<object>().ToList();
                    target.Clear();
                    foreach (object item in items) target.Add(item);
                }
            }
        }

        private static JsonSerializerOptions CreateJsonOptions()
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object) return;
                foreach (JsonPropertyInfo property in info.Properties)
                {
                    MapToAttribute mapTo = property.AttributeProvider?.GetCustomAttributes(typeof(MapToAttribute), true).OfType<MapToAttribute>().FirstOrDefault();
                    if (mapTo != null) property.Name = mapTo.Mapping;
                }
            });
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = true,
                // Getter-only lists (as Realm models declare them) are filled in place.
                PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
            };
            options.Converters.Add(new ObjectIdConverter());
            return options;
        }

        /// <summary>ObjectId as its 24-digit hex string.</summary>
        private class ObjectIdConverter : JsonConverter<ObjectId>
        {
            public override ObjectId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => ObjectId.Parse(reader.GetString());

            public override void Write(Utf8JsonWriter writer, ObjectId value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
        }
    }
}
