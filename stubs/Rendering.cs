// Stands in for UnityEngine's renderers, materials, textures, sprites and particle systems (names, material copies, play state).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial;
        [System.NonSerialized] Material instance;

        public Material material
        {
            get
            {
                if (sharedMaterial != instance) sharedMaterial = instance = new Material(sharedMaterial);
                return instance;
            }
            set => sharedMaterial = value;
        }

        /// <summary>
        /// Treats the renderer as a unit cube scaled at the transform, ignoring rotation; Unity's
        /// bounds enclose the actual mesh in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }

    public class ParticleSystem : Component
    {
        [field: System.NonSerialized] public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}
