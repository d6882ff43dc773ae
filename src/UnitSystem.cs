using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keeps the units in an 18 x 18 grid, row 0 at the front, and runs them and their abilities.
/// </summary>
public class UnitSystem : SingletonBehaviour<UnitSystem>
{
    private readonly Unit[,] m_units = new Unit[18, 18];

    [SerializeField] private float m_cellSize = 1.0f;
    [SerializeField] private float m_runSpeed = 3.0f;
    [SerializeField] private float m_runAbilityExtraSpeed = 3.0f;
    [SerializeField] private float m_runAbilityDurationSec = 1.5f;
    [SerializeField] private float m_runAbilityCooldownSec = 3.0f;
    [SerializeField] private int m_healAbilityValue = 20;
    [SerializeField] private float m_healAbilityCooldownSec = 3.0f;

    private bool m_isRunning;
    private float m_runAbilityTimer;
    private int m_healthBonus;
    private float m_speedBonus;

    public Unit[,] GetUnits()
    {
        return m_units;
    }

    private List<Unit> GetAliveUnits()
    {
        List<Unit> units = new List<Unit>();
        foreach (Unit unit in m_units)
            if (unit != null)
                units.Add(unit);
        return units;
    }

    /// <summary>
    /// Rows go back in z from the current fortpost's start anchor; columns are centred on it in x.
    /// </summary>
    public Vector3 GridPositionToWorldPoint(Vector2Int gridPosition)
    {
        Vector3 start = SingletonBehaviour<CountersSystem>.Instance.GetFortpost().GetStartAnchor().position;
        float x = (gridPosition.y - (m_units.GetLength(1) - 1) * 0.5f) * m_cellSize;
        return start + new Vector3(x, 0.0f, -gridPosition.x * m_cellSize);
    }

    /// <summary>
    /// Each unit takes the first free cell; units beyond the grid's room are not added.
    /// </summary>
    public void AddUnit(UnitDescriptor descriptor, int count)
    {
        for (int i = 0; i < m_units.GetLength(0); i++)
        {
            for (int j = 0; j < m_units.GetLength(1) && count > 0; j++)
            {
                if (m_units[i, j] != null)
                    continue;
                Vector2Int gridPosition = new Vector2Int(i, j);
                Vector3 position = GridPositionToWorldPoint(gridPosition);
                Unit unit = Instantiate(descriptor.m_prefab, position, Quaternion.identity).GetComponent<Unit>();
                unit.SetGridPosition(gridPosition);
                unit.GetSkinRandomizer()?.RandomizeSkin();
                if (descriptor.m_spawnFXPrefab != null)
                    Instantiate(descriptor.m_spawnFXPrefab, position, Quaternion.identity);
                m_units[i, j] = unit;
                count--;
            }
        }
        UpdateUnitsTexts();
    }

    public void RemoveUnit(UnitDescriptor descriptor, int quantity, UnitDescriptor boughtDescriptor)
    {
        foreach (Unit unit in GetAliveUnits())
        {
            if (quantity <= 0)
                break;
            if (unit.GetDescriptor() != descriptor)
                continue;
            m_units[unit.GetGridPosition().x, unit.GetGridPosition().y] = null;
            if (boughtDescriptor.m_spawnFXPrefab != null)
                Instantiate(boughtDescriptor.m_spawnFXPrefab, unit.transform.position, Quaternion.identity);
            Destroy(unit.gameObject);
            quantity--;
        }
        UpdateUnitsTexts();
    }

    public int GetUnitCountByDescriptor(UnitDescriptor descriptor)
    {
        return GetAliveUnits().FindAll(x => x.GetDescriptor() == descriptor).Count;
    }

    public void StartRun()
    {
        m_isRunning = true;
        foreach (Unit unit in GetAliveUnits())
        {
            unit.ResetAbilityCooldown();
            unit.Run(m_runSpeed, false);
        }
    }

    public void Stop()
    {
        m_isRunning = false;
        m_runAbilityTimer = 0.0f;
        foreach (Unit unit in GetAliveUnits())
            unit.Stop();
        UpdateUnitsTexts();
    }

    /// <summary>
    /// Moves every living unit to its cell at the current fortpost, which has already advanced.
    /// </summary>
    public void AcquireNextFortpost()
    {
        foreach (Unit unit in GetAliveUnits())
            unit.transform.position = GridPositionToWorldPoint(unit.GetGridPosition());
    }

    public void OnUnitDie(Unit unit)
    {
        m_units[unit.GetGridPosition().x, unit.GetGridPosition().y] = null;
        UpdateUnitsTexts();
    }

    private void Update()
    {
        if (!m_isRunning)
            return;
        foreach (Unit unit in GetAliveUnits())
            unit.UpdateAbilityCooldown();
        if (m_runAbilityTimer > 0.0f)
        {
            m_runAbilityTimer -= Time.deltaTime;
            if (m_runAbilityTimer <= 0.0f)
                SetSpecialRun(false);
        }
    }

    /// <summary>
    /// A living defender in range with its ability ready takes the hit in the unit's place.
    /// </summary>
    public bool TryRedirectToDefender(Unit unit, int damage, Quaternion rotation)
    {
        Vector2Int position = unit.GetGridPosition();
        foreach (Unit defender in GetAliveUnits())
        {
            UnitDescriptor descriptor = defender.GetDescriptor();
            if (defender == unit || descriptor.m_allianceType != EUnitAllianceType.Defender || !defender.CanUseAbility())
                continue;
            Vector2Int defenderPosition = defender.GetGridPosition();
            if (Math.Abs(defenderPosition.x - position.x) > descriptor.m_abilityRange ||
                Math.Abs(defenderPosition.y - position.y) > descriptor.m_abilityRange)
                continue;
            defender.UseAbility();
            defender.TakeDamage(damage, rotation);
            return true;
        }
        return false;
    }

    public int GetUnitHealthBonus()
    {
        return m_healthBonus;
    }

    public float GetUnitSpeedBonus()
    {
        return m_runAbilityTimer > 0.0f ? m_speedBonus + m_runAbilityExtraSpeed : m_speedBonus;
    }

    public void UseHealAbility()
    {
        foreach (Unit unit in GetAliveUnits())
            if (!unit.IsFullHealth())
                unit.Heal(m_healAbilityValue);
    }

    public void UseRunAbility()
    {
        m_runAbilityTimer = m_runAbilityDurationSec;
        SetSpecialRun(true);
    }

    private void SetSpecialRun(bool enabled)
    {
        foreach (Unit unit in GetAliveUnits())
            unit.SetSpecialRun(enabled);
        UpdateUnitsTexts();
    }

    public float GetUnitHealAbilityCooldown()
    {
        return m_healAbilityCooldownSec;
    }

    public float GetUnitRunAbilityCooldown()
    {
        return m_runAbilityCooldownSec;
    }

    /// <summary>
    /// Tanks add to every unit's health and runners to its speed; both bonuses are summed here
    /// whenever the units change.
    /// </summary>
    private void UpdateUnitsTexts()
    {
        int[] counts = new int[Enum.GetValues(typeof(EUnitAllianceType)).Length];
        float healthBonus = 0.0f;
        m_speedBonus = 0.0f;
        foreach (Unit unit in GetAliveUnits())
        {
            UnitDescriptor descriptor = unit.GetDescriptor();
            counts[(int)descriptor.m_allianceType]++;
            if (descriptor.m_allianceType == EUnitAllianceType.Tank)
                healthBonus += descriptor.m_abilityValue;
            else if (descriptor.m_allianceType == EUnitAllianceType.Runner)
                m_speedBonus += descriptor.m_abilityValue;
        }
        m_healthBonus = Mathf.RoundToInt(healthBonus);

        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        for (int i = 0; i < counts.Length; i++)
            uiSystem.GetAllianceUnitsCountText((EUnitAllianceType)i).text = counts[i].ToString();
        uiSystem.GetSpeedBonusText().text = "+" + GetUnitSpeedBonus().ToString("0.#", CultureInfo.InvariantCulture);
        uiSystem.GetHealthBonusText().text = "+" + m_healthBonus;
    }
}
