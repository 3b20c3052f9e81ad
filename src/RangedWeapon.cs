using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires its hero's projectiles. A projectile disables itself when done and is then reused.
/// </summary>
public class RangedWeapon : Weapon
{
    public Projectile projectilePrefab;
    public Transform projectileSpawn;

    private List<Projectile> _projectiles = new List<Projectile>();

    /// <summary>
    /// Returns an inactive projectile placed at spawnPos with the given euler rotation.
    /// </summary>
    public GameObject NewProjectile(Vector3 spawnPos, Vector3 rotation)
    {
        Projectile projectile = _projectiles.Find(p => p != null && !p.gameObject.activeSelf);
        if (projectile == null)
        {
            projectile = Instantiate(projectilePrefab);
            projectile.gameObject.SetActive(false);
            _projectiles.Add(projectile);
        }
        projectile.source = hero;
        projectile.transform.position = spawnPos;
        projectile.transform.eulerAngles = rotation;
        return projectile.gameObject;
    }

    public void ShootProjectile()
    {
        Transform from = projectileSpawn != null ? projectileSpawn : transform;
        NewProjectile(from.position, hero.transform.eulerAngles).SetActive(true);
    }
}
