// Stand-in for UnityEngine's Material, Shader, Texture and Sprite (Unity cannot be had here): nothing is drawn, so a material
// keeps its shader and the colours and textures set on it by property name or id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // Unity has every shader of the build; here any name is one.
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                if (!shaders.TryGetValue(name ?? "", out var s)) shaders[name ?? ""] = s = new Shader { name = name };
                return s;
            }
        }

        // As in Unity, each property name gets its own id for the run.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name ?? "", out var id)) { ids[name ?? ""] = id = ids.Count + 1; }
                return id;
            }
        }
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        Dictionary<int, Color> colors = new Dictionary<int, Color>();
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name; shader = source.shader;
            colors = new Dictionary<int, Color>(source.colors);
            textures = new Dictionary<int, Texture>(source.textures);
        }
        Material() { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : default;
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var t) ? t : null;
    }
}
