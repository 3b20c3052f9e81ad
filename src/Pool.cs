/*
 * Keeps one pool per name in a static registry. Each pool is a GameObject that holds a stack of
 * inactive PooledObject instances parented under it. GetOrCreatePool registers a new Pool and
 * fills it once via Populate. GetAndActivateObject pops and activates an instance, or instantiates
 * basePrefab when the stack is empty. PooledObject.DeactivateToPool hands instances back through
 * Push. Destroying a pool removes its name from the registry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pool : MonoBehaviour
{
    /// <summary>
    /// Shared by all pools and keyed by pool name, so each name maps to at most one Pool.
    /// </summary>
    private static Dictionary<string, Pool> poolDictionary = new Dictionary<string, Pool>();

    /// <summary>
    /// Template recorded by Populate and cloned when the stack runs empty.
    /// </summary>
    private GameObject basePrefab;
    private Stack<PooledObject> pooledObjects = new Stack<PooledObject>();

    /// <summary>
    /// Empty until Populate succeeds. Populate compares against it to refuse a second fill under
    /// the same name.
    /// </summary>
    string poolName = string.Empty;

    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void OnDestroy()
    {
        Clear();
        pooledObjects = null;
        // Frees the name, so a later GetOrCreatePool with it builds and fills a new pool.
        poolDictionary.Remove(poolName);
    }

    public static bool PoolExists(string prefabName)
    {
        return (poolDictionary.ContainsKey(prefabName)) ? true : false;
    }

    /// <summary>
    /// Gets the pool by name. Logs a warning if no pool with that name exists.
    /// </summary>
    /// <returns>The pool</returns>
    /// <param name="prefabName">Pool name.</param>
    public static Pool GetPool(string prefabName)
    {
        // Returns null and logs a warning for an unknown name.
        if (poolDictionary.Count > 0 && poolDictionary.ContainsKey(prefabName))
            return poolDictionary[prefabName];

        Debug.LogWarning("WARN: Cannot find pool with the name " + prefabName + " !");
        return null;
    }

    public static Pool GetOrCreatePool(string newPoolName, GameObject prefab, int objectCount = 0)
    {
        // Checked before registering, so an invalid prefab never gets a pool GameObject or
        // registry entry.
        if (prefab.GetComponent<PooledObject>() == null)
        {
            Debug.LogError("ERROR: The prefab " + prefab.name + " doesn't have a \"PooledObject\" component.");
            return null;
        }

        bool isCreated;
        // An existing pool is returned as it is, and prefab and objectCount are ignored for it.
        Pool pool = GetOrCreatePool(newPoolName, out isCreated);

        // With objectCount 0 nothing is instantiated, but the prefab and name are still recorded.
        if (isCreated == true)
            pool.Populate(newPoolName, prefab, objectCount);

        return pool;
    }

    public static Pool GetOrCreatePool(GameObject prefab, int objectCount = 0)
    {
        if (prefab.GetComponent<PooledObject>() == null)
        {
            Debug.LogError("ERROR: The prefab " + prefab.name + " doesn't have a \"PooledObject\" component.");
            return null;
        }

        bool isCreated;
        // Keys the pool by prefab.name, so prefabs with the same name share one pool.
        Pool pool = GetOrCreatePool(prefab.name, out isCreated);

        if (isCreated == true)
            pool.Populate(prefab.name, prefab, objectCount);

        return pool;
    }

    /// <summary>
    /// Registers the new empty pool before it is filled. isCreated tells the caller whether it must
    /// call Populate.
    /// </summary>
    static Pool GetOrCreatePool(string prefabName, out bool isCreated)
    {
        // return the bool to determine who need to call the pool instantiation.
        if (poolDictionary.ContainsKey(prefabName))
        {
            isCreated = false;
            return poolDictionary[prefabName];
        }

        // Example: the name "Spark" gives a pool GameObject called "Spark-Pool".
        GameObject newPoolObject = new GameObject(prefabName + "-Pool");
        Pool pool = newPoolObject.AddComponent<Pool>();

        poolDictionary[prefabName] = pool;
        isCreated = true;

        return poolDictionary[prefabName];
    }

    void Populate(string newPoolName, GameObject prefab, int count = 10) // Changes: prevent multiple population from main.
    {
        // Fills only a pool with no name yet or a different name. Once filled, a call with the
        // same name logs the error below.
        if (string.IsNullOrEmpty(this.poolName) || string.Compare(this.poolName, newPoolName) != 0)  // Changes: prevent multiple population from main.
        {
            for (int i = 0; i < count; i++)
            {
                GameObject obj = Instantiate(prefab) as GameObject;
                // Clones are named after the pool, not with Unity's default "(Clone)" suffix.
                obj.name = newPoolName;

                PooledObject pooledObject = obj.GetComponent<PooledObject>();
                if (pooledObject == null)
                {
                    Debug.LogError("ERROR: The prefab " + newPoolName + " doesn't have a \"PooledObject\" component.");
                    // Returning here leaves basePrefab and poolName unset, though clones made so
                    // far stay stacked.
                    return;
                }
                pooledObject.ObjectPool = this;

                // Push moves and parents the clone under the pool. Deactivation follows
                // separately.
                Push(pooledObject);
                pooledObject.gameObject.SetActive(false);
            }

            basePrefab = prefab;
            this.poolName = newPoolName;  // Changes: prevent multiple population from main.
            return;
        }

        Debug.LogError("ERROR: The prefab " + newPoolName + " is not the same with the base prefab used to populate this Pool in the first place!");
    }

    void Populate(GameObject prefab, int count = 10) // Changes: prevent multiple population from main.
    {
        // Same fill rule as the other overload, with prefab.name as the pool name.
        if (string.IsNullOrEmpty(this.poolName) || string.Compare(this.poolName, prefab.name) != 0)  // Changes: prevent multiple population from main.
        {
            for (int i = 0; i < count; i++)
            {
                GameObject obj = Instantiate(prefab) as GameObject;
                obj.name = prefab.name;

                PooledObject pooledObject = obj.GetComponent<PooledObject>();
                if (pooledObject == null)
                {
                    Debug.LogError("ERROR: The prefab " + prefab.name + " doesn't have a \"PooledObject\" component.");
                    return;
                }
                pooledObject.ObjectPool = this;

                Push(pooledObject);
                pooledObject.gameObject.SetActive(false);
            }

            basePrefab = prefab;
            this.poolName = prefab.name;  // Changes: prevent multiple population from main.
            return;
        }

        Debug.LogError("ERROR: The prefab " + prefab.name + " is not the same with the base prefab used to populate this Pool in the first place!");
    }

    public PooledObject GetAndActivateObject(bool willCreateIfEmpty = true)
    {
        // An empty stack either yields null or creates a fresh clone of basePrefab.
        if (pooledObjects.Count == 0)
        {
            if (willCreateIfEmpty == false)
                return null;

            GameObject obj = Instantiate(basePrefab) as GameObject;
            obj.name = basePrefab.name;

            PooledObject pooledObject = obj.GetComponent<PooledObject>();
            if (pooledObject == null)
            {
                Debug.LogError("ERROR: The prefab doesn't have a \"PooledObject\" component.");
                return null;
            }
            pooledObject.ObjectPool = this;

            pooledObject.transform.position = transform.position;
            pooledObject.transform.parent = transform;

            obj.SetActive(true);
            // A freshly created object does not go through OnActivateFromPool, unlike a popped
            // one.
            pooledObject.IsActivatedFromPool = true;
            return pooledObject;
        }

        PooledObject result = pooledObjects.Pop();

        // Unity's overloaded null check also catches stacked objects that were destroyed
        // elsewhere.
        if (result != null && result.gameObject != null)
        {
            result.gameObject.SetActive(true);
            result.IsActivatedFromPool = true;
            result.OnActivateFromPool();
        }
        return result;
    }

    /// <summary>
    /// Does not deactivate the object. Populate and DeactivateToPool do that after pushing.
    /// </summary>
    public void Push(PooledObject obj)
    {
        pooledObjects.Push(obj);

        obj.transform.position = transform.position;
        obj.transform.parent = transform;
    }

    public void Clear()
    {
        // Removes and destroys the top stacked object, if there is one.
        PooledObject result = null;

        if (pooledObjects.Count > 0)
        {
            result = pooledObjects.Pop();
            if (result != null && result.gameObject != null)
            {
                DestroyImmediate(result.gameObject);
            }
        }
    }
}
