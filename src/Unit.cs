/*
 * Drives one unit's movement, health and ability timing. Run either hands movement to animation
 * root motion (zero speed) or lets Update smooth toward the requested speed plus UnitSystem's
 * bonus and translate forward. TakeDamage first offers the hit to UnitSystem for a defender.
 * Otherwise it scales the damage by fortpost index and armor and adds it up. The first time the
 * total reaches max health, it plays the death animation and notifies UnitSystem and
 * CountersSystem.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    private Animator m_animator;
    private SkinRandomizer m_skinRandomizer;
    private Vector2Int m_gridPosition = Vector2Int.zero;

    [SerializeField] private UnitDescriptor m_descriptor;

    private bool m_isDead;
    /// <summary>
    /// Health is tracked as damage taken, so max health can follow UnitSystem's bonus without
    /// rescaling.
    /// </summary>
    private int m_receivedDamage;
    /// <summary>
    /// Counts down through UpdateAbilityCooldown; the ability is ready at zero or below.
    /// </summary>
    private float m_abilityCooldownSec;
    private float m_desiredSpeed;
    private float m_speed;
    private float m_speedVelocity;
    [SerializeField] private List<GameObject> m_disableOnDeath;
    [SerializeField] private ParticleSystem m_healParticles;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        m_skinRandomizer = GetComponent<SkinRandomizer>();
        ResetHealth();
    }

    public void Run(float speed, bool isInSpecialRun)
    {
        // Zero speed hands movement to root motion and stops the manual translation in Update.
        m_animator.applyRootMotion = speed == 0.0f;
        m_animator.SetFloat("moveSpeed", speed);
        m_desiredSpeed = speed;
        m_animator.SetBool("isInSpecialRun", isInSpecialRun);
    }
    
    private void Update()
    {
        if (!m_animator.applyRootMotion)
        {
            float desiredSpeed = m_desiredSpeed;

            // The global speed bonus applies only while moving, so a stopped unit stays still.
            if (!Mathf.Approximately(m_desiredSpeed, 0.0f))
                desiredSpeed += SingletonBehaviour<UnitSystem>.Instance.GetUnitSpeedBonus();
            
            m_animator.SetFloat("moveSpeed", desiredSpeed);
            // m_speedVelocity carries the smoothing state between frames; the rate of change is
            // capped at 10 per second.
            m_speed = Mathf.SmoothDamp(m_speed, desiredSpeed, ref m_speedVelocity, 0.5f, 10.0f, Time.deltaTime);
            this.transform.Translate(0.0f, 0.0f, m_speed * Time.deltaTime);
        }
    }

    public float GetSpeed()
    {
        return m_speed;
    }

    public void TakeDamage(int damage, Quaternion rotation)
    {
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        // A redirected hit only spawns the defender FX, and this unit takes no damage.
        if ( unitSystem && unitSystem.TryRedirectToDefender(this, damage, rotation))
        {
            if (m_descriptor.m_defenderTakeDamageFXPrefab != null)
                Instantiate(m_descriptor.m_defenderTakeDamageFXPrefab, transform);
            return;
        }

        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        if(countersSystem == null)
            return;

        // This equals damage × (fortpost index + 1) / (1 + 0.05 × armor): damage 10, index 1 and
        // armor 20 give 10 × 2 × 0.5 = 10.
        int receivedDamage =
            Mathf.RoundToInt(damage * (countersSystem.GetCurrentFortpostIndex() + 1) *
                             (1.0f - 0.05f * m_descriptor.m_armor / (1.0f + 0.05f * m_descriptor.m_armor)));
        m_receivedDamage += receivedDamage;
        
        if (m_descriptor.m_bloodFXPrefab != null)
        {
            float yRandomness = Random.Range(1.0f, 1.75f);
            var spawnPosition = transform.position + Vector3.up * yRandomness + Vector3.forward * 0.15f;
            GameObject.Instantiate(m_descriptor.m_bloodFXPrefab, spawnPosition, rotation);
        }
        
        // m_isDead makes death run once; later hits still add damage and spawn blood.
        if (m_receivedDamage >= GetMaxHealth() && !m_isDead)
        {
            m_animator.applyRootMotion = true;
            m_animator.SetBool("isDead", true);
            if (m_disableOnDeath != null)
            {
                foreach (GameObject go in m_disableOnDeath)
                    if(go != null)
                        go.SetActive(false);
            }
            m_isDead = true;
            
            SingletonBehaviour<UnitSystem>.Instance?.OnUnitDie(this);
            SingletonBehaviour<CountersSystem>.Instance?.OnUnitDie(this);
        }
    }

    public void Heal(int heal)
    {
        // Clamped at zero so extra healing cannot store surplus health.
        m_receivedDamage = Mathf.Max(m_receivedDamage - heal, 0);
        if (m_healParticles != null)
            m_healParticles.Play();
    }

    public bool IsFullHealth()
    {
        return m_receivedDamage == 0;
    }

    public bool IsDead()
    {
        return m_isDead;
    }

    public UnitDescriptor GetDescriptor()
    {
        return m_descriptor;
    }

    /// <summary>
    /// Zeroing m_speed as well stops smoothing from carrying over when the unit runs again.
    /// </summary>
    public void Stop()
    {
        Run(0.0f, false);
        m_speed = 0.0f;
    }

    public SkinRandomizer GetSkinRandomizer()
    {
        return m_skinRandomizer;
    }

    public void SetGridPosition(Vector2Int gridPosition)
    {
        m_gridPosition = gridPosition;
    }

    public Vector2Int GetGridPosition()
    {
        return m_gridPosition;
    }

    public void ResetAbilityCooldown()
    {
        m_abilityCooldownSec = 0.0f;
    }

    public void UpdateAbilityCooldown()
    {
        // The owner must call this each frame; nothing here clamps the value.
        m_abilityCooldownSec -= Time.deltaTime;
    }

    public bool CanUseAbility()
    {
        return m_abilityCooldownSec <= 0.0f;
    }

    public void UseAbility()
    {
        // The base cooldown is varied by ±20%: a 5 s base gives between 4 and 6 s.
        m_abilityCooldownSec = m_descriptor.m_abilityCooldownSec + m_descriptor.m_abilityCooldownSec * Random.Range(-0.2f, 0.2f);
    }

    private int GetMaxHealth()
    {
        // Read on each hit, so a change to the bonus applies at once.
        return SingletonBehaviour<UnitSystem>.Instance.GetUnitHealthBonus() + m_descriptor.m_health;
    }

    public void ResetHealth()
    {
        m_receivedDamage = 0;
    }

    public void SetSpecialRun(bool enabled)
    {
        m_animator.SetBool("isInSpecialRun", enabled);
    }
}
