/*
 * Fake load that is finished at once: it holds an object given up front and reports full progress.
 */
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
		object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			// Yields null if the object isn't a T.
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}

		public override float OpProgress()
		{
			return 1f;
		}
	}
}
