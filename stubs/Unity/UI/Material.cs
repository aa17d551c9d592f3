// Stand-in for the Unity engine: Material, MaterialPropertyBlock, Renderer and MeshRenderer (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Named material with a main colour and named colour properties.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// <summary>Stand-in: a material made in code by name (no shader).</summary>
        public Material(string name) { this.name = name; color = Color.white; }

        /// <summary>Copy of another material.</summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
        }

        /// <summary>Main colour (the "_Color" property).</summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.black;
    }

    /// <summary>Per-renderer property overrides (the game only declares one).</summary>
    public class MaterialPropertyBlock { }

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

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { m_Materials = new[] { value }; ownsMaterials = false; }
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

        private void MakeOwn()
        {
            if (ownsMaterials) return;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            ownsMaterials = true;
        }
    }

    public class MeshRenderer : Renderer { }
}
