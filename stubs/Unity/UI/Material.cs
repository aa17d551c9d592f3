// Stand-in for the Unity engine: Material, MaterialPropertyBlock, Renderer and MeshRenderer (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Named material with a main colour and named colour/float properties.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>Stand-in: a material made in code by name (no shader).</summary>
        public Material(string name) { this.name = name; color = Color.white; }

        /// <summary>Copy of another material.</summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
        }

        /// <summary>Main colour (the "_Color" property).</summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.black;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var f) ? f : 0f;
        public bool HasProperty(string propertyName) => colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName);
    }

    /// <summary>Per-renderer property overrides.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.black;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public void Clear() { colors.Clear(); floats.Clear(); }
        public bool isEmpty => colors.Count == 0 && floats.Count == 0;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Clear();
            foreach (var p in other.colors) colors[p.Key] = p.Value;
            foreach (var p in other.floats) floats[p.Key] = p.Value;
        }
    }

    /// <summary>
    /// Holds materials. Reading <see cref="material"/> gives this renderer its own copy of the shared
    /// material the first time, named "NAME (Instance)", as the engine does; assigning it uses the
    /// given material as is. A renderer with no material gets a plain "Default-Material".
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private bool m_Enabled = true;
        private bool ownsMaterials;
        private MaterialPropertyBlock block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { m_Materials = new[] { value }; ownsMaterials = false; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); ownsMaterials = false; }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) { m_Materials = new[] { new Material("Default-Material") }; ownsMaterials = true; }
                MakeOwn();
                return m_Materials[0];
            }
            set { m_Materials = new[] { value }; ownsMaterials = true; }
        }

        public Material[] materials
        {
            get { MakeOwn(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); ownsMaterials = true; }
        }

        private void MakeOwn()
        {
            if (ownsMaterials) return;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            ownsMaterials = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => (block ??= new MaterialPropertyBlock()).CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (block == null) dest.Clear(); else dest.CopyFrom(block); }
        public bool HasPropertyBlock() => block != null && !block.isEmpty;
    }

    public class MeshRenderer : Renderer { }
}
