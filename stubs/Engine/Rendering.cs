// Stand-in for the engine's renderers (Renderer, MeshRenderer) with their shader property blocks (Shader,
// MaterialPropertyBlock). Nothing is drawn: a renderer only keeps its enabled flag, sorting order and the
// property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public Color GetColor(int nameID) { return values.TryGetValue(nameID, out var v) && v is Color c ? c : default(Color); }
    }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();
        public bool enabled = true;
        public int sortingOrder;

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            this.properties.values.Clear();
            foreach (var pair in properties.values) this.properties.values[pair.Key] = pair.Value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            foreach (var pair in properties.values) dest.values[pair.Key] = pair.Value;
        }
    }

    public class MeshRenderer : Renderer { }
}
