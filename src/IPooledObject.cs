/// <summary>
/// Hooks and flags for objects that a Pool activates and deactivates.
/// </summary>
public interface IPooledObject
{
    Pool ObjectPool { get; set; }
    bool IsActivatedFromPool { get; set; }
    void OnActivateFromPool();
    void DeactivateToPool();
    void OnDeactivateToPool();
}
