// Stand-in of the AssetBundles sample's asset load from a bundle (compiled with the game): no bundle is ever downloaded here, so it is done at once with an error and no asset.
using System;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected AssetBundleRequest m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            Debug.LogError("Asset bundle " + bundleName + " is not loaded: no bundle server here (asset " + assetName + ")");
        }

        public override T GetAsset<T>() => m_Request != null && m_Request.isDone ? m_Request.asset as T : null;
        public override bool Update() => false;
        public override bool IsDone() => true;
        public override float OpProgress() => 1f;
    }
}
