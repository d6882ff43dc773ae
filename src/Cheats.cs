/*
 * While m_isTimeScaleEnabled is set, Update copies m_timeScale into Time.timeScale on each frame
 * where the two differ; m_isGodModeEnabled is not read by this class.
 */
using UnityEngine;

public class Cheats : SingletonBehaviour<Cheats>
{
    public bool m_isTimeScaleEnabled;
    public float m_timeScale = 1f;

    public bool m_isGodModeEnabled;

    void Update()
    {
        if (m_isTimeScaleEnabled && !Mathf.Approximately(m_timeScale, Time.timeScale))
        {
            Time.timeScale = m_timeScale;
        }
    }
}
