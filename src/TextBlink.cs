/*
 * Flashes a TextMeshPro label red or green and enlarges its font for a short time. Update counts
 * that timer down, then returns the label to a base or disabled color and to the size captured in
 * Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextBlink : MonoBehaviour
{
    [SerializeField] Color m_green = Color.green;
    [SerializeField] Color m_red = Color.red;
    [SerializeField] Color m_base = Color.white;
    [SerializeField] Color m_disabled = Color.white;
    
    private bool m_isDisabled;

    private float m_blinkTimer;
    private float m_blinkDuration = 0.12f;
    [SerializeField] float m_blinkFontSizeMultiplier = 1.2f;
    [SerializeField] bool m_crossFadeColor = true;

    private TextMeshProUGUI m_text;
    private float m_fontSize;

    void Awake()
    {
        m_text = GetComponent<TextMeshProUGUI>();
        m_fontSize = m_text.fontSize;
    }

    public void BlinkRed()
    {
        Blink(m_red);
    }

    public void BlinkGreen()
    {
        Blink(m_green);
    }

    void Blink(Color color)
    {
        // When cross-fading, a blink already in progress ignores new requests; without
        // cross-fading, a new blink replaces the color and restarts the timer.
        if (m_blinkTimer > 0f && m_crossFadeColor) return;
        
        if (m_crossFadeColor)
            m_text.CrossFadeColor(color, m_blinkDuration, false, false);
        else
            m_text.color = color;

        m_blinkTimer = m_blinkDuration;
        // Scales from the size stored in Awake, so repeated blinks do not compound: a size of 36
        // always becomes 36 × 1.2 = 43.2.
        m_text.fontSize = m_fontSize * m_blinkFontSizeMultiplier;
    }

    void Update()
    {
        if (m_blinkTimer > 0f)
        {
            m_blinkTimer -= Time.deltaTime;

            if (m_blinkTimer <= 0f)
            {
                // The disabled state is only applied here, so SetDisabled has no visible effect
                // until the next blink ends.
                var endColor = m_isDisabled ? m_disabled : m_base;
                if (m_crossFadeColor)
                    m_text.CrossFadeColor(endColor, m_blinkDuration, false, false);
                else
                    m_text.color = endColor;
                
                m_text.fontSize = m_fontSize;
            }
        }
    }

    public void SetDisabled(bool isDisabled)
    {
        m_isDisabled = isDisabled;
    }
}
