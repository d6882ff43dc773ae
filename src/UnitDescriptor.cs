/*
 * Asset holding one unit type's prefab, alliance, stats, ability settings and effect prefabs, read
 * by Unit and the shop.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(menuName = "UnitDescriptor")]
public class UnitDescriptor : ScriptableObject
{
    public GameObject m_prefab;
    public EUnitAllianceType m_allianceType;

    public int m_health;
    /// <summary>
    /// Unit divides incoming damage by (1 + 0.05 × armor).
    /// </summary>
    public int m_armor;
    
    public int m_abilityRange;
    public float m_abilityValue;
    public float m_abilityCooldownSec;

    public GameObject m_bloodFXPrefab;
    public GameObject m_defenderTakeDamageFXPrefab;
    public GameObject m_spawnFXPrefab;

    public float m_bonusSpawnProbabilityFactor;
}
