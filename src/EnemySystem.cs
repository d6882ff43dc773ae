using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fortpost's shooters: every shot interval one random unit that has entered the fortpost is
/// hit.
/// </summary>
public class EnemySystem : SingletonBehaviour<EnemySystem>
{
    [SerializeField] private Transform m_shooters;
    [SerializeField] private float m_shotIntervalSec = 0.5f;
    [SerializeField] private int m_damage = 10;
    private float m_shotTimer;

    public void ResetShooting(Vector3 position)
    {
        m_shooters.position = position;
        m_shotTimer = 0.0f;
    }

    public void UpdateShooting(Unit[,] units, float fortpostStartZ)
    {
        m_shotTimer += Time.deltaTime;
        if (m_shotTimer < m_shotIntervalSec)
            return;
        m_shotTimer -= m_shotIntervalSec;

        Cheats cheats = SingletonBehaviour<Cheats>.Instance;
        if (units == null || (cheats != null && cheats.m_isGodModeEnabled))
            return;

        List<Unit> targets = new List<Unit>();
        foreach (Unit unit in units)
            if (unit != null && !unit.IsDead() && unit.transform.position.z > fortpostStartZ)
                targets.Add(unit);
        if (targets.Count == 0)
            return;
        targets.Shuffle();
        targets[0].TakeDamage(m_damage, m_shooters.rotation);
    }
}
