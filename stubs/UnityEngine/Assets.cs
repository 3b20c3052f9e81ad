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

        // A PNG of this texture's size; its pixels are blank (transparent), as the stand-in keeps no pixels.
        public byte[] EncodeToPNG()
        {
            int w = System.Math.Max(1, width), h = System.Math.Max(1, height);
            var raw = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++) z.Write(new byte[1 + 4 * w]);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BE((uint)w).CopyTo(header, 0); BE((uint)h).CopyTo(header, 4); header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
            s.Write(BE((uint)data.Length)); s.Write(body); s.Write(BE(~crc));
        }
        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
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
        /// <summary>
        /// Unity's aspect comes from the camera's own viewport and can be set; here it is always
        /// the screen's ratio.
        /// </summary>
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
            // Unity uses the camera's pixel rectangle and projection, orthographic mode included;
            // here the whole screen and a perspective view are assumed, and orthographicSize is
            // never read.
            float h = 2f * p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float w = h * aspect;
            Vector3 local = new Vector3((p.x / Mathf.Max(1, Screen.width) - 0.5f) * w, (p.y / Mathf.Max(1, Screen.height) - 0.5f) * h, p.z);
            return transform.TransformPoint(local);
        }
    }
}
