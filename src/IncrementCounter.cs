/*
 * Animates a TextMeshPro number toward a target set by SetValue. Increases move a bounded step
 * each frame, and decreases jump straight to the target.
 */
using UnityEngine;
using TMPro;

public class IncrementCounter : MonoBehaviour
{
    private int m_desiredValue;
    private int m_currentValue;
    private TextMeshProUGUI m_text;

    private void Awake()
    {
        m_text = GetComponent<TextMeshProUGUI>();
    }

    public void SetValue(int value)
    {
        m_desiredValue = value;
    }

    private void Update()
    {
        if(m_currentValue == m_desiredValue)
            return;

        int valueDelta = m_desiredValue - m_currentValue;
        if(valueDelta < 0)
        {
            m_currentValue = m_desiredValue;
        }
        else
        {
            // The step is a third of the gap clamped to 1..5: a gap of 20 gives 6, clamped to 5; a
            // gap of 2 gives 0, raised to 1.
            m_currentValue += Mathf.Clamp(Mathf.RoundToInt(valueDelta / 3), 1, 5);
            // The step can pass the target, so it is capped here.
            if(m_currentValue > m_desiredValue)
                m_currentValue = m_desiredValue;
        }
        m_text.text = m_currentValue.ToString();
    }
}
