// Stand-in of Unity's WWW and asset bundles: WWW fetches its URL with HttpClient; no asset bundles exist here, so loading one fails.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        string m_Error;
        byte[] m_Bytes = new byte[0];

        public WWW(string url) { this.url = url; Fetch(); }

        async void Fetch()
        {
            try
            {
                using (var response = await client.GetAsync(url))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { m_Error = e.Message; }
            finally { done = true; }
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string error => done ? m_Error : null;
        public byte[] bytes => done ? m_Bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public AssetBundle assetBundle => null;

        // A blank texture of the downloaded PNG's size (read from its header); anything else gives Unity's 8x8 error texture size.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return png ? new Texture2D(Int(b, 16), Int(b, 20)) : new Texture2D(8, 8);
            }
        }
        static int Int(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }

    public sealed class AssetBundle : Object
    {
        AssetBundle() { }
        public static AssetBundle LoadFromFile(string path) { Debug.LogError("Unable to open archive file: " + path); return null; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), isDone = true };
        /// <summary>
        /// The name and type are ignored and asset stays null, where Unity loads the named asset
        /// from the bundle.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { isDone = true };
        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public sealed class AssetBundleManifest : Object
    {
        /// <summary>
        /// Always empty, where Unity returns the dependencies the manifest lists.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
