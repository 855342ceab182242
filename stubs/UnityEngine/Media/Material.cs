// Stand-in for UnityEngine.Shader, Material, Renderer and MeshRenderer (Unity engine).
namespace UnityEngine
{
    public class Shader : Object
    {
        private Shader()
        {
        }

        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        internal Renderer owner;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
