/*
 * Base for load operations that return their loaded asset as T.
 */
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
		abstract public T GetAsset<T>() where T : UnityEngine.Object;
	}
}
