/*
 * Keeps a list of canvas groups, switches which one is current, and hands out scene references to
 * buttons, texts, effects and cooldown images through getters reached via the singleton. It also
 * simulates button clicks by sending pointer and submit events, and it clears the UI selection on
 * each left mouse press.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISystem : SingletonBehaviour<UISystem>
{
    [SerializeField] private List<CanvasUIGroup> m_canvasGroups = new();
    private CanvasUIGroup m_currentCanvas;

    public GameObject SetActiveCanvas(string canvasName, bool animate)
    {
        // Requesting the canvas that is already current returns it without reactivating it, so no
        // hide or show animation plays.
        if (m_currentCanvas != null && m_currentCanvas.gameObject.name == canvasName)
            return m_currentCanvas.gameObject;

        if (m_currentCanvas != null)
        {
            // The old canvas is hidden before the lookup, even when the new name matches nothing.
            m_currentCanvas.SetActive(false, animate);
        }

        // Find returns the first group whose GameObject name matches; if nothing matches, the
        // current canvas becomes null.
        m_currentCanvas = m_canvasGroups.Find(x => x.gameObject.name == canvasName);
        
        if (m_currentCanvas != null)
        {
            m_currentCanvas.SetActive(true, animate);
        }

        return m_currentCanvas?.gameObject;
    }

    public GameObject GetActiveCanvas()
    {
        // Returns null when no canvas has been set yet or when the last requested name matched
        // none.
        return m_currentCanvas?.gameObject;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Clearing the selection on every left click keeps a clicked button from remaining the
            // EventSystem's selected object.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    [SerializeField] private Button m_startRaidButton;

    public Button GetStartRaidButton()
    {
        return m_startRaidButton;
    }
    
    [SerializeField] TextMeshProUGUI m_metersStatusText;
    
    public TextMeshProUGUI GetMetersStatusText()
    {
        return m_metersStatusText;
    }
    
    [SerializeField] TextMeshProUGUI m_metersCounterText;
    
    public TextMeshProUGUI GetMetersCounterText()
    {
        return m_metersCounterText;
    }
    
    [SerializeField] IncrementCounter m_hypeCounterText;
    
    public IncrementCounter GetHypeCounterText()
    {
        return m_hypeCounterText;
    }
    
    [SerializeField] List<TextMeshProUGUI> m_allianceUnitsCounterTexts;
    
    public TextMeshProUGUI GetAllianceUnitsCountText(EUnitAllianceType unitAllianceType)
    {
        // The list is indexed by the enum's integer value, so its order in the inspector must
        // match the values of EUnitAllianceType.
        return m_allianceUnitsCounterTexts[(int) unitAllianceType];
    }
    
    [SerializeField] Button m_hypeShopButton;
    
    public Button GetHypeShopButton()
    {
        return m_hypeShopButton;
    }
    
    [SerializeField] ParticleSystem m_hypeButtonEffect;
    
    public ParticleSystem GetHypeButtonEffect()
    {
        return m_hypeButtonEffect;
    }
    
    [SerializeField] ParticleSystem m_startButtonEffect;
    
    public ParticleSystem GetStartButtonEffect()
    {
        return m_startButtonEffect;
    }

    [SerializeField] GameObject m_hypeButtonInput;
    
    public GameObject GetHypeButtonInput()
    {
        return m_hypeButtonInput;
    }

    [SerializeField] Button m_startRunButton;
    
    public Button GetStartRunButton()
    {
        return m_startRunButton;
    }
    
    [SerializeField] GameObject m_menuParticles;

    public GameObject GetMenuParticles()
    {
        return m_menuParticles;
    }

    /// <summary>
    /// Only clicks a button that is active in the hierarchy and interactable; the routine runs on
    /// the button itself, so it stops if the button is deactivated.
    /// </summary>
    public void ClickButton(Button b)
    {
        if (b != null && b.gameObject.activeInHierarchy && b.interactable)
            b.StartCoroutine(ClickButtonRoutine(b));
    }
    
    /// <summary>
    /// Works the same way as ClickButton, but the button is left non-interactable after the
    /// simulated click.
    /// </summary>
    public void ClickButtonDisableInteractive(Button b)
    {
        if (b != null && b.gameObject.activeInHierarchy && b.interactable)
            b.StartCoroutine(ClickButtonRoutine(b, true));
    }

    IEnumerator ClickButtonRoutine(Button b, bool disableInteraction = false)
    {
        // Sends enter and then submit, which highlights the button and triggers its submit
        // handling, then sends exit after 0.1 seconds of scaled time; at zero time scale, the exit
        // and disable steps wait until time resumes.
        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(b.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(b.gameObject, pointer, ExecuteEvents.submitHandler);

        yield return new WaitForSeconds(0.1f);
        
        ExecuteEvents.Execute(b.gameObject, pointer, ExecuteEvents.pointerExitHandler);

        if (disableInteraction)
        {
            b.interactable = false;
        }
    }
    
    [SerializeField] TextMeshProUGUI m_runInputText;
    
    public TextMeshProUGUI GetRunInputText()
    {
        return m_runInputText;
    }
    
    [SerializeField] private TextMeshProUGUI m_speedBonusText;
    
    public TextMeshProUGUI GetSpeedBonusText()
    {
        return m_speedBonusText;
    }

    [SerializeField] private TextMeshProUGUI m_healthBonusText;
    
    public TextMeshProUGUI GetHealthBonusText()
    {
        return m_healthBonusText;
    }

    [SerializeField] private TextMeshProUGUI m_helpingText;
    
    public TextMeshProUGUI GetHelpingText()
    {
        return m_helpingText;
    }

    [SerializeField] RunTimer m_runTimer;
    
    public RunTimer GetRunTimer()
    {
        return m_runTimer;
    }

    [SerializeField] private List<CanvasGroup> m_upgradeMsgs = new();
    
    /// <summary>
    /// Returns the serialized list itself rather than a copy, so changes made by callers affect
    /// this object's list.
    /// </summary>
    public List<CanvasGroup> GetUpgradeMessages()
    {
        return m_upgradeMsgs;
    }
    
    [SerializeField] Button m_healAbilityButton;
    
    public Button GetHealAbilityButton()
    {
        return m_healAbilityButton;
    }

    [SerializeField] Image m_healAbilityCooldownImage;
    
    /// <summary>
    /// Sets the Image fill directly; Unity clamps fillAmount to the range 0 to 1, so the value is a
    /// fraction.
    /// </summary>
    public void SetHealAbilityCooldown(float value)
    {
        m_healAbilityCooldownImage.fillAmount = value;
    }
    
    [SerializeField] Animation m_healAbilityAnimationHelper;
    
    public Animation GetHealAbilityAnimationHelper()
    {
        return m_healAbilityAnimationHelper;
    }
    
    [SerializeField] Button m_runAbilityButton;
    
    public Button GetRunAbilityButton()
    {
        return m_runAbilityButton;
    }

    [SerializeField] Image m_runAbilityCooldownImage;
    /// <summary>
    /// Follows the same fill rule as SetHealAbilityCooldown.
    /// </summary>
    public void SetRunAbilityCooldown(float value)
    {
        m_runAbilityCooldownImage.fillAmount = value;
    }
    
    [SerializeField] Animation m_runAbilityAnimationHelper;
    
    public Animation GetRunAbilityAnimationHelper()
    {
        return m_runAbilityAnimationHelper;
    }
}
