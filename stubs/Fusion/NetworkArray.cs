// Stand-in for Photon Fusion (NetworkArray): a fixed-length array; copies share the same storage, like a view into networked state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Fusion
{
    /// <summary>What the change tracker needs from any NetworkArray.</summary>
    internal interface INetworkArray
    {
        Array Copy();
        void Load(Array values);
    }

    public struct NetworkArray<T> : IEnumerable<T>, INetworkArray
    {
        private readonly T[] _items;

        internal NetworkArray(int length)
        {
            _items = new T[length];
        }

        public int Length => _items == null ? 0 : _items.Length;

        /// <summary>
        /// In this stub the indexer only reads, unlike Fusion's NetworkArray, whose indexer also
        /// sets, so writes must go through Set.
        /// </summary>
        public T this[int index] => Get(index);

        public T Get(int index) => Storage()[index];
        public void Set(int index, T value) => Storage()[index] = value;
        public T[] ToArray() => _items == null ? new T[0] : (T[])_items.Clone();

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override bool Equals(object obj) => obj is NetworkArray<T> other && ToArray().SequenceEqual(other.ToArray());
        public override int GetHashCode() => Length;
        public override string ToString() => "[" + string.Join(", ", ToArray()) + "]";

        Array INetworkArray.Copy() => ToArray();
        void INetworkArray.Load(Array values) => Array.Copy(values, Storage(), Length);

        private T[] Storage() => _items ?? throw new InvalidOperationException("NetworkArray used before its behaviour was sized (spawned)");
    }
}
