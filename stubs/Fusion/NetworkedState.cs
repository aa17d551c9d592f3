// Stand-in for Photon Fusion (networked state): sizes NetworkArray properties and detects changes for OnChanged, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Fusion
{
    /// <summary>Handed to an OnChanged callback; LoadOld puts the values before the change back into the behaviour's properties, LoadNew restores the current ones.</summary>
    public class Changed<T> : IChanged where T : NetworkBehaviour
    {
        private readonly NetworkedState _state;
        private readonly object[] _old;
        private readonly object[] _new;

        internal Changed(T behaviour, NetworkedState state, object[] oldValues, object[] newValues)
        {
            Behaviour = behaviour;
            _state = state;
            _old = oldValues;
            _new = newValues;
        }

        public T Behaviour { get; }
        private bool _oldLoaded;
        bool IChanged.OldLoaded => _oldLoaded;

        public void LoadOld() { _state.Load(Behaviour, _old); _oldLoaded = true; }
        public void LoadNew() { _state.Load(Behaviour, _new); _oldLoaded = false; }
    }

    internal interface IChanged
    {
        bool OldLoaded { get; }
    }

    /// <summary>The [Networked] properties of one behaviour and their values at the last check.</summary>
    internal class NetworkedState
    {
        private class Property
        {
            public PropertyInfo Info;
            public FieldInfo Backing;
            public int Capacity;
            public MethodInfo OnChanged;
        }

        private static readonly Dictionary<Type, Property[]> _byType = new Dictionary<Type, Property[]>();
        private readonly Property[] _properties;
        private object[] _last;

        private NetworkedState(Property[] properties) { _properties = properties; }

        /// <summary>Gives every getter-only or settable NetworkArray property new storage of its [Capacity].</summary>
        public static void SizeArrays(NetworkBehaviour behaviour)
        {
            foreach (Property p in PropertiesOf(behaviour.GetType()))
            {
                Type type = p.Info.PropertyType;
                if (p.Capacity <= 0 || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(NetworkArray<>)) continue;
                object array = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { p.Capacity }, null);
                Write(behaviour, p, array);
            }
        }

        /// <summary>Takes the first snapshot of a spawned behaviour that has OnChanged callbacks.</summary>
        public static void Track(NetworkBehaviour behaviour)
        {
            Property[] properties = PropertiesOf(behaviour.GetType());
            behaviour.State = properties.Any(p => p.OnChanged != null) ? new NetworkedState(properties) : null;
            if (behaviour.State != null) behaviour.State._last = behaviour.State.Snapshot(behaviour);
        }

        /// <summary>Calls OnChanged for each property whose value (or array contents) differs from the last check.</summary>
        public void CheckChanges(NetworkBehaviour behaviour)
        {
            object[] now = Snapshot(behaviour);
            object[] old = _last;
            _last = now;
            for (int i = 0; i < _properties.Length; i++)
            {
                MethodInfo callback = _properties[i].OnChanged;
                if (callback == null || Same(old[i], now[i])) continue;

                var changed = (IChanged)Activator.CreateInstance(callback.GetParameters()[0].ParameterType, BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new object[] { behaviour, this, old, now }, null);
                try
                {
                    callback.Invoke(null, new[] { changed });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                finally
                {
                    // A callback that ends with LoadOld (or throws in between) still leaves the current values.
                    if (changed.OldLoaded) Load(behaviour, now);
                }
            }
        }

        public void Load(NetworkBehaviour behaviour, object[] values)
        {
            for (int i = 0; i < _properties.Length; i++)
            {
                object current = _properties[i].Info.GetValue(behaviour);
                if (current is INetworkArray array) array.Load((Array)values[i]);
                else Write(behaviour, _properties[i], values[i]);
            }
        }

        private object[] Snapshot(NetworkBehaviour behaviour) =>
            _properties.Select(p => p.Info.GetValue(behaviour)).Select(v => v is INetworkArray a ? a.Copy() : v).ToArray();

        private static bool Same(object a, object b) =>
            a is Array arrayA ? ((IStructuralEquatable)arrayA).Equals(b, EqualityComparer<object>.Default) : Equals(a, b);

        /// <summary>
        /// Values are written through the property's setter or its auto-property backing field, so
        /// they live in the behaviour itself, and a getter-only property with no such field is left
        /// unchanged; in Fusion the weaver makes [Networked] properties read and write the runner's
        /// networked memory.
        /// </summary>
        private static void Write(NetworkBehaviour behaviour, Property p, object value)
        {
            if (p.Info.GetSetMethod(true) != null) p.Info.SetValue(behaviour, value);
            else p.Backing?.SetValue(behaviour, value);
        }

        private static Property[] PropertiesOf(Type type)
        {
            lock (_byType)
            {
                if (_byType.TryGetValue(type, out Property[] cached)) return cached;
                var list = new List<Property>();
                for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    const BindingFlags declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    foreach (PropertyInfo info in t.GetProperties(declared))
                    {
                        NetworkedAttribute networked = info.GetCustomAttribute<NetworkedAttribute>();
                        if (networked == null || info.GetIndexParameters().Length > 0) continue;
                        var property = new Property
                        {
                            Info = info,
                            Backing = t.GetField($"<{info.Name}>k__BackingField", declared),
                            Capacity = info.GetCustomAttribute<CapacityAttribute>()?.Length ?? 0,
                            OnChanged = string.IsNullOrEmpty(networked.OnChanged) ? null
                                : t.GetMethod(networked.OnChanged, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy),
                        };
                        if (property.OnChanged == null && !string.IsNullOrEmpty(networked.OnChanged))
                            UnityEngine.Debug.LogError($"{t.Name}.{info.Name}: no static OnChanged method {networked.OnChanged}");
                        list.Add(property);
                    }
                }
                return _byType[type] = list.ToArray();
            }
        }
    }
}
