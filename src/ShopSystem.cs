/*
 * Runs a shop panel that trades hype and owned units for new units. Awake hides the panel through
 * its CanvasGroup and wires each configured buy button to OnBuyUnitButtonPressed. SetIsOpened
 * refreshes which purchases are affordable and then fades the panel in or out. A purchase removes
 * the unit costs through UnitSystem, adds a random number of the bought unit, takes hype from
 * CountersSystem and refreshes affordability again. Update maps keys to tab and buy buttons and
 * sends those clicks through UISystem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopSystem : SingletonBehaviour<ShopSystem>
{
    [System.Serializable]
    public class BuyUnitButton
    {
        public Button m_button;
        public GameObject m_input;
        public UnitDescriptor m_unitDescriptor;
        /// <summary>
        /// When true, the purchase is blocked while CountersSystem reports exactly 324 units in
        /// total.
        /// </summary>
        public bool m_checkIsFull = false;
        /// <summary>
        /// Hype that must be held to buy and that is subtracted on each purchase.
        /// </summary>
        public int m_hypeCost;
        /// <summary>
        /// Units taken as payment; a null or empty list means no unit payment is needed.
        /// </summary>
        public List<UnitCost> m_unitCostList;
        /// <summary>
        /// Inclusive range of units granted per purchase; the default (1,1) grants exactly one.
        /// </summary>
        public Vector2Int m_quantityToBuyMinMax = Vector2Int.one;

        [System.Serializable]
        public class UnitCost
        {
            public UnitDescriptor m_unitDescriptor;
            public int m_quantityToPay;
        }
    }

    /// <summary>
    /// Its blocksRaycasts flag also serves as the opened state read by GetIsOpened.
    /// </summary>
    private CanvasGroup m_canvasGroup;

    [SerializeField] private List<BuyUnitButton> m_buyUnitButtons;
    [SerializeField] private List<GameObject> m_unitTabs;
    [SerializeField] private List<Button> m_unitTabsButtons;
    /// <summary>
    /// Gates both purchases and the buy hotkeys; it is written only through SetCanSellUnits.
    /// </summary>
    private bool m_canSellUnits;
    /// <summary>
    /// Written only by SetUnitTabSelected; Q/E cycling starts from this value.
    /// </summary>
    private int m_activeUnitTabIdx;

    private void Awake()
    {
        // The panel starts invisible and click-through, but the object stays active so Update
        // still polls hotkeys.
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.blocksRaycasts = false;
        gameObject.SetActive(true);
        
        if(!m_buyUnitButtons.Any())
            return;
        // Each foreach iteration gets its own variable, so every listener captures its own entry.
        foreach (BuyUnitButton buyUnitButton in m_buyUnitButtons)
            buyUnitButton.m_button.onClick.AddListener(() => OnBuyUnitButtonPressed(buyUnitButton));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(!m_buyUnitButtons.Any())
            return;
        
        // Drops the listeners added in Awake.
        foreach (BuyUnitButton buyUnitButton in m_buyUnitButtons)
            buyUnitButton.m_button.onClick.RemoveAllListeners();
    }

    public void SetIsOpened(bool isOpened)
    {
        // Affordability is refreshed before showing, so the buttons match the current hype and
        // unit counts.
        if(isOpened)
            UpdateBuyUnitButtonsInteractability();
        
        // Raycast blocking switches at once, so GetIsOpened reports the new state while the fade
        // is still running.
        m_canvasGroup.blocksRaycasts = isOpened;
        StartCoroutine(SetIsOpenedRoutine(isOpened, 0.15f));
    }

    public bool GetIsOpened()
    {
        return m_canvasGroup.blocksRaycasts;
    }

    public void SetCanSellUnits(bool canSellUnits)
    {
        m_canSellUnits = canSellUnits;
    }

    private IEnumerator SetIsOpenedRoutine(bool isOpened, float fadeTime)
    {
        // The fade starts from the current alpha, so reversing mid-fade continues from where it
        // is.
        float alpha = m_canvasGroup.alpha;
        float desiredAlpha = isOpened ? 1.0f : 0.0f;
        // t advances by deltaTime/fadeTime each frame; with 0.15 s at 60 fps that is about 0.11
        // per frame, so roughly nine frames.
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / fadeTime)
        {
            m_canvasGroup.alpha = Mathf.Lerp(alpha, desiredAlpha, t);
            yield return null;
        }

        // The loop can end with alpha just short of the target, so the target is set exactly.
        m_canvasGroup.alpha = desiredAlpha;
    }

    private void UpdateBuyUnitButtonsInteractability()
    {
        if(!m_buyUnitButtons.Any())
            return;

        foreach (BuyUnitButton buyUnitButton in m_buyUnitButtons)
        {
            bool isInteractable = IsInteractable(buyUnitButton);
            buyUnitButton.m_button.interactable = isInteractable;
            // The input object is shown only for purchases that can be made right now.
            buyUnitButton.m_input.SetActive(isInteractable);
        }
    }
    

    /// <summary>
    /// Checks hype, then the optional total-unit cap, then each unit cost; the first failed check
    /// returns false.
    /// </summary>
    private bool IsInteractable(BuyUnitButton buyUnitButton)
    {
        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        if (countersSystem.GetHype() < buyUnitButton.m_hypeCost)
            return false;

        if (buyUnitButton.m_checkIsFull)
        {
            if (countersSystem.GetAllUnitsCount() == 324)
                return false;
        }
        
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        if (buyUnitButton.m_unitCostList != null &&
            buyUnitButton.m_unitCostList.Any())
        {
            foreach (BuyUnitButton.UnitCost unitCost in buyUnitButton.m_unitCostList)
            {
                // Each cost is checked on its own against the owned count for its descriptor.
                if (unitSystem.GetUnitCountByDescriptor(unitCost.m_unitDescriptor) < unitCost.m_quantityToPay)
                    return false;
            }
        }
        
        return true;
    }

    private void OnBuyUnitButtonPressed(BuyUnitButton buyUnitButton)
    {
        if(!m_canSellUnits)
            return;
        
        // Integer Random.Range excludes the maximum, hence the +1: a range of (2,4) yields 2, 3 or
        // 4.
        int unitCount = Random.Range(buyUnitButton.m_quantityToBuyMinMax.x, buyUnitButton.m_quantityToBuyMinMax.y + 1);
        UnitSystem unitSystem = SingletonBehaviour<UnitSystem>.Instance;
        if (buyUnitButton.m_unitCostList != null &&
            buyUnitButton.m_unitCostList.Any())
        {
            // Costs are removed before the bought units are added, and the bought descriptor is
            // passed along with each removal.
            foreach (BuyUnitButton.UnitCost unitCost in buyUnitButton.m_unitCostList)
                unitSystem.RemoveUnit(unitCost.m_unitDescriptor, unitCost.m_quantityToPay, buyUnitButton.m_unitDescriptor);
        }
        unitSystem.AddUnit(buyUnitButton.m_unitDescriptor, unitCount);

        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        // Hype is reduced by the cost directly, with no clamping.
        countersSystem.SetHype(countersSystem.GetHype() - buyUnitButton.m_hypeCost);

        // Hype and unit counts have just changed, so the buttons are refreshed.
        UpdateBuyUnitButtonsInteractability();
    }

    /// <summary>
    /// Shows only the chosen tab and disables its button so it cannot be reselected; tabs beyond
    /// the available count are left as they were.
    /// </summary>
    public void SetUnitTabSelected(int unitTabIdx)
    {
        for (int i = 0; i < GetAvailableUnitTabsCount(); i++)
        {
            bool isSelected = i == unitTabIdx;
            m_unitTabsButtons[i].GetComponent<AllianceIconTab>().Activate();
            m_unitTabs[i].SetActive(isSelected);
            m_unitTabsButtons[i].interactable = !isSelected;
        }

        m_activeUnitTabIdx = unitTabIdx;
    }

    /// <summary>
    /// Fortpost index 0 gives 2 tabs, index 1 gives 3, and any other index gives 4; both tab lists
    /// need that many entries.
    /// </summary>
    private int GetAvailableUnitTabsCount()
    {
        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        if (countersSystem.GetCurrentFortpostIndex() == 0)
            return 2;

        return countersSystem.GetCurrentFortpostIndex() == 1 ? 3 : 4;
    }

    private void Update()
    {
        // Tab cycling works only while the panel is opened; the buy hotkeys below depend only on
        // m_canSellUnits.
        if (GetIsOpened())
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                // Wraps past the last available tab: with 3 tabs, E on tab 2 goes to tab 0.
                int nextTabIdx = m_activeUnitTabIdx + 1;
                if (nextTabIdx >= GetAvailableUnitTabsCount()){
                    nextTabIdx = 0;
                }
                // The tab button is clicked instead of calling SetUnitTabSelected, so
                // m_activeUnitTabIdx changes only if that click reaches it.
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_unitTabsButtons[nextTabIdx]);
            }
            else if (Input.GetKeyDown(KeyCode.Q))
            {
                int prevTabIdx = m_activeUnitTabIdx - 1;
                // From tab 0, Q wraps to the last available tab.
                if (prevTabIdx < 0)
                {
                    prevTabIdx = GetAvailableUnitTabsCount() - 1;
                }
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_unitTabsButtons[prevTabIdx]);
            }
        }
        if (m_canSellUnits)
        {
            // Keys 1 to 3 press the first three buy buttons whatever tab is active.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                int btnIdx = 0;
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_buyUnitButtons[btnIdx].m_button);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                int btnIdx = 1;
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_buyUnitButtons[btnIdx].m_button);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                int btnIdx = 2;
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_buyUnitButtons[btnIdx].m_button);
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                // Each tab owns a pair of buttons after the first three: tab 0 maps A/D to 3 and
                // 4, tab 1 to 5 and 6, tab 3 to 9 and 10, so four tabs need eleven entries.
                int btnIdx = 2 * m_activeUnitTabIdx + 3;
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_buyUnitButtons[btnIdx].m_button);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                int btnIdx = 2 * m_activeUnitTabIdx + 4;
                SingletonBehaviour<UISystem>.Instance?.ClickButton(m_buyUnitButtons[btnIdx].m_button);
            }
        }
    }
}
