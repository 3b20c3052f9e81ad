// Stand-in of Unity's art assets and camera: Sprite, Texture, Texture2D, Material, Mesh, AudioClip and Camera hold their values; nothing is drawn or played.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();

        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; foreach (var t in source.textures) textures[t.Key] = t.Value; }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
    }

    public sealed class Mesh : Object
    {
        public Vector2[] uv = new Vector2[0];
    }

    public sealed class AudioClip : Object
    {
        public float length;
        public bool UnloadAudioData() { return true; }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float orthographicSize = 5f;
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Screen point (pixels, z = distance) to world: a perspective camera looking along its forward axis.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = 2f * p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float w = h * aspect;
            Vector3 local = new Vector3((p.x / Mathf.Max(1, Screen.width) - 0.5f) * w, (p.y / Mathf.Max(1, Screen.height) - 0.5f) * h, p.z);
            return transform.TransformPoint(local);
        }
    }
}
