using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the run's fortpost, meters and hype, and the statistics that the ending scene reads.
/// </summary>
public class CountersSystem : SingletonBehaviour<CountersSystem>
{
    public static double GameSeconds;
    public static int Deaths;
    public static int HypeCreated;

    [SerializeField] private List<Fortpost> m_fortposts = new();
    [SerializeField] private int m_startHype;
    private int m_currentFortpostIdx;
    private int m_meters;
    private int m_hype;

    private void Awake()
    {
        GameSeconds = 0.0;
        Deaths = 0;
        HypeCreated = 0;
        m_hype = m_startHype;
        SingletonBehaviour<UISystem>.Instance.GetHypeCounterText().SetValue(m_hype);
    }

    public Fortpost GetFortpost()
    {
        return m_fortposts[m_currentFortpostIdx];
    }

    public int GetCurrentFortpostIndex()
    {
        return m_currentFortpostIdx;
    }

    public int GetFortpostsCount()
    {
        return m_fortposts.Count;
    }

    public void AcquireNextFortpost()
    {
        m_currentFortpostIdx++;
    }

    public int GetMeters()
    {
        return m_meters;
    }

    /// <summary>
    /// Every meter gained over the current value earns one hype.
    /// </summary>
    public void SetMeters(int meters)
    {
        if (meters > m_meters)
            SetHype(m_hype + meters - m_meters);
        m_meters = meters;
        SingletonBehaviour<UISystem>.Instance.GetMetersCounterText().text = meters.ToString();
    }

    public int GetHype()
    {
        return m_hype;
    }

    public void SetHype(int hype)
    {
        IncrementCounter hypeCounter = SingletonBehaviour<UISystem>.Instance.GetHypeCounterText();
        TextBlink textBlink = hypeCounter.GetComponent<TextBlink>();
        if (hype > m_hype)
        {
            HypeCreated += hype - m_hype;
            textBlink?.BlinkGreen();
        }
        else if (hype < m_hype)
        {
            textBlink?.BlinkRed();
        }
        m_hype = hype;
        hypeCounter.SetValue(hype);
    }

    public void OnUnitDie(Unit unit)
    {
        Deaths++;
    }

    public int GetAllUnitsCount()
    {
        int count = 0;
        foreach (Unit unit in SingletonBehaviour<UnitSystem>.Instance.GetUnits())
            if (unit != null && !unit.IsDead())
                count++;
        return count;
    }
}
