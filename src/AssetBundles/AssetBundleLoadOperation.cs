/*
 * Makes load operations yieldable as coroutines: iteration continues while IsDone is false, with
 * Current always null.
 */
using UnityEngine;
using System.Collections;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
    {
		public object Current
		{
			get
			{
				return null;
			}
		}

		public bool MoveNext()
		{
			return !IsDone();
		}
		
		public void Reset()
		{
		}

		abstract public bool Update();

		abstract public bool IsDone();

		abstract public float OpProgress(); 
	}
}
