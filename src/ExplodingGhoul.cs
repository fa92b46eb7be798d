/*
 * Explodes on death, killing every other active enemy within explosionRadius before running the
 * normal death, so neighbours are killed through their own full Die. Exploding ghouls caught in
 * the blast explode in turn, and the checkingRadius flag keeps a chain from coming back to a ghoul
 * that has already exploded.
 */
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class ExplodingGhoul : Enemy
{

    [Header("Explosion Radius")] 
    [SerializeField]private float explosionRadius = 3;
    
    public override void Init()
    {
        // The type is set before base.Init so other ghouls can recognise this one from the first
        // frame.
        type = EnemyType.Exploding;
        base.Init();
    }

    /// <summary>
    /// The explosion runs before base.Die so neighbours die while this enemy is still alive, and
    /// hapticPlayed makes the base skip its light impact after the stronger Success haptic.
    /// </summary>
    protected override void Die(bool _criticalHit = false)
    {
        KillEnemiesInRadius();
        if (!GameManager.hapticsOff)
        {
            MMVibrationManager.Haptic(HapticTypes.Success);
        }

        hapticPlayed = true;
        base.Die(_criticalHit);
    }

    private void KillEnemiesInRadius()
    {
        // The flag is never cleared; it marks this ghoul as exploded for any later blast.
        checkingRadius = true;
        List<Enemy> enemiesInRadius = new List<Enemy>();
        List<Enemy> activeEnemies = EnemyManager.Instance.activeEnemies;

        // Distance uses the position fields; this ghoul and ghouls that have already exploded are
        // skipped.
        for (int i = activeEnemies.Count - 1; i > -1; i--)
        {
            if (activeEnemies[i].type == EnemyType.Exploding && activeEnemies[i].checkingRadius)
            {
                continue;
            }

            if (activeEnemies[i].gameObject == gameObject)
            {
                continue;
            }
            float distanceToEnemy = Vector3.Distance(position, activeEnemies[i].position);

            if(distanceToEnemy > explosionRadius) continue;

            enemiesInRadius.Add(activeEnemies[i]);
        }

        // Targets are collected first and killed afterwards, so nested explosions start only after
        // this scan.
        int enemiesInRadiusCount = enemiesInRadius.Count;
        for (int i = 0; i < enemiesInRadiusCount; i++)
        {
            enemiesInRadius[i].TriggerDeath();
        }
    }
}
