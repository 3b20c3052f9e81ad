/*
 * Base component for pooled objects. It records its owning pool and whether it was handed out from
 * it, and DeactivateToPool returns it to that pool. With no pool assigned, it uses the pool named
 * after its GameObject, creating it seeded with one clone of itself.
 */
using UnityEngine;


public class PooledObject : MonoBehaviour, IPooledObject
{
	private Pool objectPool;
	public Pool ObjectPool { get { return objectPool; } set { objectPool = value; } }

	private bool isActivatedFromPool;
    public bool IsActivatedFromPool{ get{ return isActivatedFromPool; } set{ isActivatedFromPool = value; } }

	public virtual void OnActivateFromPool()
	{
	}

	/// <summary>
	/// deactivate and push to pool
	/// </summary>
    public void DeactivateToPool()
    {
		IsActivatedFromPool = false;

		if (objectPool == null)
			objectPool = Pool.GetOrCreatePool(gameObject,1);
		
        objectPool.Push(this);

		OnDeactivateToPool();
        gameObject.SetActive(false);
    }

	public virtual void OnDeactivateToPool(){}

}
