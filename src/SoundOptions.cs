/*
 * Shows and cycles one saved volume setting on a label. The text is the fixed caption, a line
 * break and the volume read from SoundSystem under m_keyText.
 */
using UnityEngine;
using TMPro;

public class SoundOptions : MonoBehaviour
{
    [SerializeField] private string m_uiText = string.Empty;
    [SerializeField] private string m_keyText = string.Empty;
    private TextMeshProUGUI m_text;

    private void OnEnable()
    {
        // The text is fetched here, so OnPressed depends on the object having been enabled at
        // least once.
        m_text = GetComponent<TextMeshProUGUI>();
        SoundSystem soundSystem = SingletonBehaviour<SoundSystem>.Instance;
        if (soundSystem != null)
        {
            int volume = soundSystem.GetVolume(m_keyText);
            m_text.text = m_uiText + "<br>" + volume.ToString();
        }
    }

    /// <summary>
    /// Steps the volume by 10 and wraps past 100 to 0, so 90, 100, 0, 10 and so on; an odd stored
    /// value such as 95 goes to 105 and wraps to 0.
    /// </summary>
    public void OnPressed()
    {
        SoundSystem soundSystem = SingletonBehaviour<SoundSystem>.Instance;
        if (soundSystem != null)
        {
            int volume = soundSystem.GetVolume(m_keyText);
            volume += 10;
            if(volume > 100)
                volume = 0;
            // The same key names both the PlayerPrefs entry and the mixer parameter inside
            // SetVolume.
            soundSystem.SetVolume(m_keyText, volume);
            m_text.text = m_uiText + "<br>" + volume.ToString();
        }
    }
}
