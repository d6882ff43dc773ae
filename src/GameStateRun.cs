/*
 * Runs the run phase of a round as a ScriptableObject state. Enter resets the ability timers,
 * finds the first living unit and sets up the run camera, the ability buttons and the meter
 * counter. Each frame, Update refreshes that unit, the meters, enemy shooting and ability
 * cooldowns, and LateUpdate moves the camera anchor with the unit. GetTransition reads
 * m_closestAliveUnit and m_fortpostAcquired to hand over to the results state. Exit disables the
 * ability buttons and removes the click listeners that Enter added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;

[CreateAssetMenu(menuName = "GameStates/Run", fileName = "GameStateRun")]
public class GameStateRun : GameState
{
    /// <summary>
    /// Holds the first non-dead unit found in grid scan order; null means no living unit, which
    /// makes GetTransition end the run.
    /// </summary>
    private Unit m_closestAliveUnit = null;
    /// <summary>
    /// Set once the tracked unit passes the fortpost's end anchor; GetTransition then moves to the
    /// results state.
    /// </summary>
    private bool m_fortpostAcquired = false;
    /// <summary>
    /// Cooldown timers in seconds: a positive value counts down in UpdateAbilities, and -1 means no
    /// cooldown is running.
    /// </summary>
    private float m_healAbilityTimer = -1.0f;
    private float m_runAbilityTimer = -1.0f;
    /// <summary>
    /// Maps the remaining z distance to the fortpost end onto the camera noise amplitude gain.
    /// </summary>
    [SerializeField] private AnimationCurve m_runCameraShakeCurve;
    /// <summary>
    /// Cached in Enter, and only when a CameraSelector exists; UpdateCameraRun sets shake only
    /// while this is non-null.
    /// </summary>
    private CinemachineVirtualCamera m_runCamera = null;
    [SerializeField] private Sprite m_healAbilityDisabledSpriteEnter;
    [SerializeField] private Sprite m_runAbilityDisabledSpriteEnter;

    /// <summary>
    /// The timers and the acquired flag are reset first, so a cooldown or a reached fortpost from
    /// an earlier run cannot carry into this one.
    /// </summary>
    public override void Enter()
    {
        m_healAbilityTimer = -1.0f;
        m_runAbilityTimer = -1.0f;
        m_fortpostAcquired = false;
        UpdateClosestAliveUnit();
        // With no living unit Enter stops here, leaving the camera and buttons untouched;
        // GetTransition then returns the results state on its first check.
        if (m_closestAliveUnit == null)
            return;
        SingletonBehaviour<EnemySystem>.Instance?.ResetShooting(m_closestAliveUnit.transform.position);
        var cameraSelector = SingletonBehaviour<CameraSelector>.Instance;
        if (cameraSelector != null)
        {
            UpdateCameraRun();
            cameraSelector.SetActiveCamera("Run");
            // Cached so UpdateCameraRun can set the noise gain on this camera each frame.
            m_runCamera = cameraSelector.GetActiveCamera().GetComponent<CinemachineVirtualCamera>();
            // The anchor is placed at x and y zero, at the world z of grid cell (0,0), so the
            // camera follow starts from the front of the grid.
            cameraSelector.GetRunCameraAnchor().transform.position = new Vector3(0.0f, 0.0f, SingletonBehaviour<UnitSystem>.Instance.GridPositionToWorldPoint(new Vector2Int(0, 0)).z);
        }
        SingletonBehaviour<UnitSystem>.Instance?.StartRun();
        var uiSystem = SingletonBehaviour<UISystem>.Instance;
        if (uiSystem == null)
            return;
        uiSystem.GetMetersStatusText()?.SetText("Running:");
        uiSystem.GetRunInputText().gameObject.SetActive(false);
        Button healAbilityButton = uiSystem.GetHealAbilityButton();
        // Only abilities whose buttons are shown get a listener, and Exit removes it whatever the
        // button's state.
        if (healAbilityButton.gameObject.activeInHierarchy)
        {
            // SpriteState is a struct, so it is copied, changed and assigned back; changing a
            // member of the property directly does not compile.
            SpriteState spriteState = healAbilityButton.spriteState;
            spriteState.disabledSprite = m_healAbilityDisabledSpriteEnter;
            healAbilityButton.spriteState = spriteState;
            healAbilityButton.interactable = true;
            // The first child is shown while the ability can be used; the click handlers hide it
            // and UpdateAbilities shows it again when the cooldown ends.
            healAbilityButton.transform.GetChild(0).gameObject.SetActive(true);
            healAbilityButton.onClick.AddListener(OnHealAbilityButtonClicked);
        }
        Button runAbilityButton = uiSystem.GetRunAbilityButton();
        if (runAbilityButton.gameObject.activeInHierarchy)
        {
            SpriteState spriteState = runAbilityButton.spriteState;
            spriteState.disabledSprite = m_runAbilityDisabledSpriteEnter;
            runAbilityButton.spriteState = spriteState;
            runAbilityButton.interactable = true;
            runAbilityButton.transform.GetChild(0).gameObject.SetActive(true);
            runAbilityButton.onClick.AddListener(OnRunAbilityButtonClicked);
        }
        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        if (countersSystem != null)
        {
            // Meters restart at the current fortpost's start value, and the fortpost index chooses
            // which run track plays.
            countersSystem.SetMeters(countersSystem.GetFortpost().GetStartMeters());
            SingletonBehaviour<SoundSystem>.Instance?.PlayRunMusic(countersSystem.GetCurrentFortpostIndex());
        }
    }

    /// <summary>
    /// Disables the button and hides its first child, fires the ability, then starts the countdown
    /// with the unit's cooldown; UpdateAbilities re-enables the button when it ends.
    /// </summary>
    private void OnRunAbilityButtonClicked()
    {
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        if (uiSystem != null && unitSystem != null)
        {
            Button runAbilityButton = uiSystem.GetRunAbilityButton();
            runAbilityButton.transform.GetChild(0).gameObject.SetActive(false);
            runAbilityButton.interactable = false;
            unitSystem.UseRunAbility();
            m_runAbilityTimer = unitSystem.GetUnitRunAbilityCooldown();
        }
    }

    /// <summary>
    /// Works like the run handler but for healing: it disables the button, uses the ability and
    /// loads m_healAbilityTimer with the heal cooldown.
    /// </summary>
    private void OnHealAbilityButtonClicked()
    {
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        if (uiSystem != null && unitSystem != null)
        {
            Button healAbilityButton = uiSystem.GetHealAbilityButton();
            healAbilityButton.transform.GetChild(0).gameObject.SetActive(false);
            healAbilityButton.interactable = false; 
            unitSystem.UseHealAbility();
            m_healAbilityTimer = unitSystem.GetUnitHealAbilityCooldown();
        }
    }

    /// <summary>
    /// The unit is refreshed first so the counters and shooting work from this frame's living unit.
    /// </summary>
    public override void Update()
    {
        UpdateClosestAliveUnit();
        UpdateCounters();
        UpdateShooting();
        UpdateAbilities();
    }

    private void UpdateAbilities()
    {
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        if (uiSystem == null)
            return;
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        if (unitSystem == null)
            return;

        // Only a running timer (positive) is ticked; -1 keeps the idle button untouched.
        if (m_healAbilityTimer > 0.0f)
        {
            m_healAbilityTimer -= Time.deltaTime;
            // When the countdown ends, the cooldown display is reset to 0, the button and its
            // first child come back, and the ready animation plays.
            if(m_healAbilityTimer <= 0.0f)
            {
                m_healAbilityTimer = -1.0f;
                uiSystem.SetHealAbilityCooldown(0.0f);
                Button healAbilityButton = uiSystem.GetHealAbilityButton();
                healAbilityButton.interactable = true;
                healAbilityButton.transform.GetChild(0).gameObject.SetActive(true);
                uiSystem.GetHealAbilityAnimationHelper().Play();
            }
            else
            {
                // Fill runs from 0 up toward 1 as the cooldown passes: with a 10 s cooldown and 4
                // s left, 1 - 4/10 gives 0.6.
                float cooldown = 1.0f - (m_healAbilityTimer / unitSystem.GetUnitHealAbilityCooldown());
                uiSystem.SetHealAbilityCooldown(cooldown);
            }
        }

        if (m_runAbilityTimer > 0.0f)
        {
            m_runAbilityTimer -= Time.deltaTime;
            if (m_runAbilityTimer <= 0.0f)
            {
                m_runAbilityTimer = -1.0f;
                uiSystem.SetRunAbilityCooldown(0.0f);
                Button runAbilityButton = uiSystem.GetRunAbilityButton();
                runAbilityButton.interactable = true;
                runAbilityButton.transform.GetChild(0).gameObject.SetActive(true);
                uiSystem.GetRunAbilityAnimationHelper().Play();
            }
            else
            {
                float cooldown = 1.0f - (m_runAbilityTimer / unitSystem.GetUnitRunAbilityCooldown());
                uiSystem.SetRunAbilityCooldown(cooldown);
            }
        }

        // Q and W press their buttons through UISystem only while the button is shown and
        // interactable, so a key cannot fire an ability during its cooldown.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Button healAbilityButton = uiSystem.GetHealAbilityButton();
            if (healAbilityButton.gameObject.activeInHierarchy && healAbilityButton.interactable)
                SingletonBehaviour<UISystem>.Instance?.ClickButtonDisableInteractive(healAbilityButton);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            Button runAbilityButton = uiSystem.GetRunAbilityButton();
            if (runAbilityButton.gameObject.activeInHierarchy && runAbilityButton.interactable)
                SingletonBehaviour<UISystem>.Instance?.ClickButtonDisableInteractive(runAbilityButton);
        }
    }

    /// <summary>
    /// Skipped once no unit lives, because UpdateCameraRun reads the unit's speed and position.
    /// </summary>
    public override void LateUpdate()
    {
        if (m_closestAliveUnit == null)
            return;
        UpdateCameraRun();
    }

    /// <summary>
    /// Returning null keeps this state; either the loss of every unit or a reached fortpost hands
    /// over to the results state.
    /// </summary>
    public override Type GetTransition()
    {
        if (m_closestAliveUnit == null || m_fortpostAcquired)
            return typeof(GameStateResults);
        return null;
    }

    /// <summary>
    /// If there is no UISystem, Exit returns at once, so the listeners stay attached and
    /// UnitSystem.Stop is not called.
    /// </summary>
    public override void Exit()
    {
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        if (uiSystem == null)
            return;
        Button healAbilityButton = uiSystem.GetHealAbilityButton();
        if (healAbilityButton.gameObject.activeInHierarchy && healAbilityButton.interactable)
        {
            SpriteState spriteState = healAbilityButton.spriteState;
            // The disabled sprite is set to the selected sprite before the button is disabled, so
            // the button keeps its selected look while inactive between runs.
            spriteState.disabledSprite = spriteState.selectedSprite;
            healAbilityButton.spriteState = spriteState;
            healAbilityButton.interactable = false;
            healAbilityButton.transform.GetChild(0).gameObject.SetActive(false);
        }
        healAbilityButton.onClick.RemoveListener(OnHealAbilityButtonClicked);
        Button runAbilityButton = uiSystem.GetRunAbilityButton();
        // Buttons still cooling down are already non-interactable, so this check skips them, but
        // their listener is removed all the same.
        if (runAbilityButton.gameObject.activeInHierarchy && runAbilityButton.interactable)
        {
            SpriteState spriteState = runAbilityButton.spriteState;
            spriteState.disabledSprite = spriteState.selectedSprite;
            runAbilityButton.spriteState = spriteState;
            runAbilityButton.interactable = false;
            runAbilityButton.transform.GetChild(0).gameObject.SetActive(false);
        }
        runAbilityButton.onClick.RemoveListener(OnRunAbilityButtonClicked);
        // The units are stopped after the UI is switched off, at the end of the phase.
        SingletonBehaviour<UnitSystem>.Instance?.Stop();
    }

    /// <summary>
    /// Scans the first dimension, then the second, and keeps the first non-null unit that is not
    /// dead; if [0,0] is dead and [0,1] alive, [0,1] is chosen.
    /// </summary>
    private void UpdateClosestAliveUnit()
    {
        Unit[,] units = SingletonBehaviour<UnitSystem>.Instance?.GetUnits();
        // A missing grid returns before any assignment, so the unit found earlier stays tracked.
        if(units == null)
            return;
        for(int i = 0; i < units.GetLength(0); i++)
        {
            for(int j = 0; j < units.GetLength(1); j++)
            {
                if(units[i,j] != null && !units[i,j].IsDead())
                {
                    m_closestAliveUnit = units[i,j];
                    return;
                }
            }
        }
        m_closestAliveUnit = null;
    }

    /// <summary>
    /// Requires m_closestAliveUnit to be non-null, as both callers ensure. The anchor advances
    /// along z at the unit's speed per second.
    /// </summary>
    private void UpdateCameraRun()
    {
        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        CameraSelector cameraSelector = SingletonBehaviour<CameraSelector>.Instance;
        cameraSelector?.GetRunCameraAnchor().Translate(0.0f, 0.0f, m_closestAliveUnit.GetSpeed() * Time.deltaTime);
        if (m_runCamera != null)
        {
            // CountersSystem is dereferenced here without a check, so this branch relies on it
            // existing whenever the run camera was cached.
            var distanceToEnd = countersSystem.GetFortpost().GetEndAnchor().transform.position.z - m_closestAliveUnit.transform.position.z;
            m_runCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = m_runCameraShakeCurve.Evaluate(distanceToEnd);
        }
    }

    /// <summary>
    /// Either the unit has passed the fortpost end, which advances to the next fortpost and ends
    /// the run, or the meter count is raised toward the unit's progress.
    /// </summary>
    private void UpdateCounters()
    {
        if (m_closestAliveUnit == null)
            return;

        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        if (countersSystem == null)
            return;
        
        Fortpost fortpost = countersSystem.GetFortpost();
        Transform fortpostStart = fortpost.GetStartAnchor();
        Transform fortpostEnd = fortpost.GetEndAnchor();

        // Passing the end anchor advances CountersSystem and UnitSystem to the next fortpost,
        // resets meters to the new start value, switches to preparation music and raises the flag
        // that GetTransition reads.
        if(m_closestAliveUnit.transform.position.z > fortpostEnd.position.z)
        {
            countersSystem.AcquireNextFortpost();
            countersSystem.SetMeters(countersSystem.GetFortpost().GetStartMeters());
            SingletonBehaviour<UnitSystem>.Instance.AcquireNextFortpost();
            SingletonBehaviour<SoundSystem>.Instance?.PlayPreparationMusic();
            m_fortpostAcquired = true;
        }
        else
        {
            float distance = m_closestAliveUnit.transform.position.z - fortpostStart.position.z;
            // Meters never go down: with start 100 and the unit 12.3 units past the start anchor,
            // ceil gives 113; if the counter already shows 115, it stays 115.
            int meters = Mathf.Max(fortpost.GetStartMeters() + Mathf.CeilToInt(distance), countersSystem.GetMeters());
            countersSystem.SetMeters(meters);
        }
    }

    /// <summary>
    /// Hands the unit grid and the start anchor's z to the enemy system each frame; the grid may be
    /// null if there is no UnitSystem.
    /// </summary>
    private void UpdateShooting()
    {
        Fortpost fortpost = SingletonBehaviour<CountersSystem>.Instance?.GetFortpost();
        if(fortpost == null)
            return;
        Unit[,] units = SingletonBehaviour<UnitSystem>.Instance?.GetUnits();
        SingletonBehaviour<EnemySystem>.Instance?.UpdateShooting(units, fortpost.GetStartAnchor().position.z);
    }
}
