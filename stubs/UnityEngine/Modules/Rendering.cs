// Stand-in of Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Projector and ParticleSystem: they hold their values; nothing is
// drawn, but with the screen on a shown SkinnedMeshRenderer's new mesh is written by name.
// A ParticleSystem plays from when its object is enabled (Play On Awake) and emits emissionRate particles a second straight ahead,
// in cycles of 5 s (Unity's default duration) while loop is on, else to the end of the cycle; each one reaches the first collider
// ahead within 25 units (Unity's default start speed 5 times start lifetime 5), sent to the system's scripts as OnParticleCollision(its object).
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
        [SerializeField] Mesh m_Mesh;
        // The screen: a shown renderer's new mesh (a hit number's digit) is written as its name.
        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; if (Engine.ShowScreen && value != null && gameObject.activeInHierarchy) Console.WriteLine("[screen] " + name + ": " + value.name); }
        }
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
        [NonSerialized] float cycle, due;

        public bool isPlaying => playing && gameObject.activeInHierarchy;
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = false; }
        public void Clear(bool withChildren = true) { }

        void OnEnable() { cycle = 0f; playing = true; }

        void Update()
        {
            if (!playing) return;
            if ((cycle += Time.deltaTime) >= 5f) { cycle -= 5f; if (!loop) { playing = false; return; } }
            for (due += emissionRate * Time.deltaTime; due >= 1f; due--)
                if (Physics.Raycast(new Ray(transform.position, transform.forward), out var hit, 25f))
                    foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnParticleCollision", hit.collider.gameObject);
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
