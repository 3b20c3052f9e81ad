/*
 * Keeps one instance that survives scene loads and holds the class, skill and item database
 * references. Instance finds it lazily with FindObjectOfType.
 */
using UnityEngine;
using Newtonsoft.Json;


public class DatabaseContainer : MonoBehaviour
{
    public static DatabaseContainer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<DatabaseContainer>();
            }

            return instance;
        }
    }

    public ClassDatabase ClassDB;
    public SkillDatabase SkillDB;
    public ItemDatabase ItemDB;

    // Private Fields //
    static DatabaseContainer instance;
    void Awake()
    {
        // Any copy that is not the one Instance resolves to destroys its own GameObject and stops
        // before DontDestroyOnLoad is called.
        if (Instance != null && Instance != this)
        {
            // Destroy the gameObject, we need the singleton to be unique
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);
    }
}
