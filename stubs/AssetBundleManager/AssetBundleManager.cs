// Stand-in of the AssetBundles sample's manager (compiled with the game, whose src/AssetBundles it completes): no bundle server here, so levels load from the build through SceneManager.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static void SetDevelopmentAssetBundleServer() { Debug.Log("AssetBundleManager: no bundle server here; levels load from the build."); }
        public static void SetSourceAssetBundleURL(string absolutePath) { Debug.Log("AssetBundleManager: bundles would come from " + absolutePath + "; none are fetched here."); }

        // No manifest to fetch: there is nothing to wait for.
        public static AssetBundleLoadOperation Initialize() => null;

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            var op = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            return op == null ? null : new LevelOperation(op);
        }

        class LevelOperation : AssetBundleLoadOperation
        {
            readonly AsyncOperation op;
            public LevelOperation(AsyncOperation op) { this.op = op; }
            public override bool Update() => !op.isDone;
            public override bool IsDone() => op.isDone;
            public override float OpProgress() => op.progress;
        }
    }
}
