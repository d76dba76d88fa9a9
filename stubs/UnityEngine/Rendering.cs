// Stand-in for Unity's rendering bits, not the real thing: they hold the values set on them and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a shader or another material
        /// to copy from; this stub builds an empty one.
        /// </summary>
        public Material() { }
    }

    public class Mesh : Object { }
    public class Sprite : Object { }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Vector4> values = new();
        public void SetFloat(string name, float value) => values[name] = new Vector4(value, 0f, 0f, 0f);
        public void SetVector(string name, Vector4 value) => values[name] = value;
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (var kv in other.values) values[kv.Key] = kv.Value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        readonly MaterialPropertyBlock block = new();

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        /// <summary>
        /// Unity's material getter makes a per-renderer copy of the shared material on first read.
        /// Here it returns the shared instance itself, so edits through it reach every renderer
        /// that shares it.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        /// <summary>
        /// Unlike Unity, the materials getter makes no per-renderer copies and returns the
        /// sharedMaterials array itself.
        /// </summary>
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(sharedMaterials); }
        public void SetMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(block);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block.CopyFrom(properties);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient startColor = Color.white;
        [SerializeField] MinMaxCurve startLifetime = 5f, rateOverTime = 10f;
        [SerializeField] float startLifetimeMultiplier = 1f, startSizeMultiplier = 1f;
        bool playing;

        public MainModule main => new(this);
        public EmissionModule emission => new(this);
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        /// <summary>
        /// Unity's Clear removes all live particles. Here it does nothing, and Play and Stop only
        /// flip the isPlaying flag.
        /// </summary>
        public void Clear() { }

        // modules are views: their setters write back into the system
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public float startLifetimeMultiplier { get => ps.startLifetimeMultiplier; set => ps.startLifetimeMultiplier = value; }
            public float startSizeMultiplier { get => ps.startSizeMultiplier; set => ps.startSizeMultiplier = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new(color);
        }
    }
}
