/*
 * Handles the main menu buttons: the credits and settings buttons each toggle their own panel
 * independently, and quit closes the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private GameObject m_creditsPanel;
    [SerializeField] private GameObject m_settingsPanel;

    public void OnCreditsButton()
    {
        m_creditsPanel.SetActive(!m_creditsPanel.activeSelf);
    }

    public void OnSettingsButton()
    {
        m_settingsPanel.SetActive(!m_settingsPanel.activeSelf);
    }

    public void OnQuitButton()
    {
        Application.Quit();
    }
}
