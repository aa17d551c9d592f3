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
    /// One realm per file in a process: a second GetInstance of the same file returns the same realm.
    /// The file holds one JSON array per class (named by the class, or its MapTo), and each property
    /// under its MapTo name; a class is read from it when first asked for.
    /// Writes run at once; a write that throws is neither saved nor rolled back in memory.
    /// </summary>
    public class Realm
    {
        private static readonly Dictionary<string, Realm> open = new Dictionary<string, Realm>();
        private static readonly JsonSerializerOptions jsonOptions = CreateJsonOptions();

        private readonly Dictionary<Type, IList> objects = new Dictionary<Type, IList>();

        private readonly RealmConfiguration config;

        private Realm(RealmConfiguration config)
        {
            this.config = config;
        }

        public static Realm GetInstance(RealmConfiguration config)
        {
            lock (open)
            {
                if (!open.TryGetValue(config.DatabasePath, out Realm realm))
                {
                    realm = new Realm(config);
                    open[config.DatabasePath] = realm;
                }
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
            if (obj == null || !objects.TryGetValue(obj.GetType(), out IList list) || !list.Contains(obj))
            {
                throw new ArgumentException("The object is not stored in this realm");
            }
            list.Remove(obj);
            obj.IsValid = false;
        }

        /// <summary>Runs the changes at once, then saves the realm's file; the returned task is already complete.</summary>
        public Task WriteAsync(Action action)
        {
            action();
            Save();
            return Task.CompletedTask;
        }

        private List<T> Objects<T>() where T : RealmObject
        {
            if (objects.TryGetValue(typeof(T), out IList list)) return (List<T>)list;
            string path = config.DatabasePath;
            JsonNode node = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))?[SchemaName(typeof(T))] : null;
            List<T> loaded = node?.Deserialize<List<T>>(jsonOptions) ?? new List<T>();
            objects[typeof(T)] = loaded;
            return loaded;
        }

        private void Save()
        {
            JsonObject root = new JsonObject();
            foreach (KeyValuePair<Type, IList> pair in objects)
            {
                root[SchemaName(pair.Key)] = JsonSerializer.SerializeToNode(pair.Value, pair.Value.GetType(), jsonOptions);
            }
            string path = config.DatabasePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, root.ToJsonString(jsonOptions));
        }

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
