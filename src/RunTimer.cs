/*
 * Adds scaled frame time to a running total while started and shows it as minutes:seconds;
 * SetFortpost shows the outpost label, or a final message once the index runs past the color list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RunTimer : MonoBehaviour
{
    [SerializeField] List<Color> m_fortpostColors = new();

    private bool m_isStarted;
    [SerializeField] private TextMeshProUGUI m_timerText;
    [SerializeField] private TextMeshProUGUI m_fortpostText;
    private double m_timeInSeconds;

    public void SetTimerStarted(bool isStarted)
    {
        m_isStarted = isStarted;
    }

    private void Update()
    {
        if (!m_isStarted) return;
        m_timeInSeconds += Time.deltaTime;
        TimeSpan t = TimeSpan.FromSeconds(m_timeInSeconds);
        // Minutes come from TotalMinutes, so they keep counting past 59: for example, 3725.4
        // seconds is shown as "62:05".
        m_timerText.text = ((int)t.TotalMinutes).ToString("00") + t.ToString(@"\:ss", CultureInfo.InvariantCulture);
    }

    public void SetFortpost(int fortpostIdx)
    {
        // The index is also used as a color index; with 3 colors, an index of 3 or higher shows
        // the final message and leaves the color unchanged.
        if (fortpostIdx >= m_fortpostColors.Count)
        {
            m_fortpostText.text = "LEGION 51 REACHED THE AREA!";
            return;
        }
            
            
        m_fortpostText.color = m_fortpostColors[fortpostIdx];
        m_fortpostText.text = $"Outpost {fortpostIdx + 1}";
    }

    public double GetTime()
    {
        return m_timeInSeconds;
    }
}
