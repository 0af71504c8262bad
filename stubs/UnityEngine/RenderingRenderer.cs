// Stand-in for UnityEngine's Renderer, MeshRenderer, Material, Shader and Font: plain data, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : UnityEngine.Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>Every name is found: the same Shader object per name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (known)
            {
                if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : UnityEngine.Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }

        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name;
        }
    }

    /// <summary>
    /// `material` is this renderer's own copy of its material (made on first use, also after the
    /// renderer was copied by Instantiate), as in Unity.
    /// </summary>
    public class Renderer : Component
    {
        bool on = true;
        Material shared;
        Material own;
        Renderer ownOwner;   // the renderer `own` was made for (field copies by Instantiate differ)

        public bool enabled { get => on; set => on = value; }

        /// <summary>Nothing is culled: visible while enabled in an active object.</summary>
        public bool isVisible => on && gameObject != null && gameObject.activeInHierarchy;


        public Material material
        {
            get
            {
                if (own == null || !ReferenceEquals(ownOwner, this))
                {
                    own = shared != null ? new Material(shared) : new Material(Shader.Find("Standard"));
                    own.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
                    ownOwner = this;
                    shared = own;
                }
                return own;
            }
            set { shared = value; own = value; ownOwner = this; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Font : UnityEngine.Object
    {
        public Font(string name) { this.name = name; }
    }
}
