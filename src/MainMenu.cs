using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public void OnCreditsButton()
    {

    }

    public void OnSettingsButton()
    {

    }

    /// <summary>
    /// Application.Quit has no effect in the editor.
    /// </summary>
    public void OnQuitButton()
    {
        Application.Quit();
    }
}
