// Stand-in of Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Projector and ParticleSystem: they hold their values; nothing is drawn or emitted.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        [NonSerialized] bool own;

        // As in Unity, reading `material` gives this renderer its own copy of the material it was given.
        public Material material
        {
            get { if (!own) { m_Material = m_Material == null ? new Material() : new Material(m_Material); own = true; } return m_Material; }
            set { m_Material = value; own = true; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class Projector : Behaviour
    {
        public Material material = new Material();  // the blank material a scene gives it (art is blank)
        public float orthographicSize = 2f;
        public float aspectRatio = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float emissionRate = 10f;
        public bool loop = true;
        [NonSerialized] bool playing;

        public bool isPlaying => playing && gameObject.activeInHierarchy;
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = false; }
        public void Clear(bool withChildren = true) { }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
