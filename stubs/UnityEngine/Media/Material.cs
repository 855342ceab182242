// Stand-in for UnityEngine.Material, Renderer and MeshRenderer (Unity engine).
namespace UnityEngine
{
    public class Material : Object
    {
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
                    // The copy keeps only colour, texture and name; Unity's copy keeps the shader
                    // and every property.
                    sharedMaterial = sharedMaterial == null ? new Material { owner = this }
                        : new Material { color = sharedMaterial.color, mainTexture = sharedMaterial.mainTexture, name = sharedMaterial.name + " (Instance)", owner = this };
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
