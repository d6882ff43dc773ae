/*
 * Pressing Escape toggles pause while the canvas named "Game" is active: pausing sets the time
 * scale to zero, and a CanvasGroup fades in using unscaled time. GoToTitle reloads the current
 * scene behind a black screen, and pause changes are refused while that screen is showing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    private bool m_isPaused;

    [SerializeField] CanvasGroup m_canvasGroup;
    [SerializeField] GameObject m_blackScreen;
    [SerializeField] GameObject m_toEnable;
    [SerializeField] GameObject m_toDisable;

    void Awake()
    {
        // Resets time after a reload, because pausing sets it to zero and unpausing is blocked
        // while the black screen shows.
        Time.timeScale = 1f;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var currentCanvas = SingletonBehaviour<UISystem>.Instance.GetActiveCanvas();
            if (currentCanvas?.name == "Game")
            {
                SetGamePaused(!m_isPaused);
            }
        }

        // Fades in at 3 alpha per second and out at 6, so showing the overlay takes twice as long
        // as hiding it.
        m_canvasGroup.alpha = Mathf.MoveTowards(m_canvasGroup.alpha, m_isPaused ? 1f : 0f, (m_isPaused ? 3f : 6f) * Time.unscaledDeltaTime);
    }

    public void SetGamePaused(bool value)
    {
        if (m_isPaused == value) return;
        if (m_blackScreen.activeInHierarchy) return;

        Time.timeScale = value ? 0f : 1f;
        m_canvasGroup.interactable = value;
        m_canvasGroup.blocksRaycasts = value;
        m_isPaused = value;

        if (m_isPaused)
        {
            m_toEnable.SetActive(true);
            m_toDisable.SetActive(false);
        }
    }

    public void GoToTitle()
    {
        StartCoroutine(GoToTitleRoutine());
    }
    
    IEnumerator GoToTitleRoutine()
    {
        m_blackScreen.SetActive(true);
        SingletonBehaviour<SoundSystem>.Instance?.PlayPreparationMusic();
        
        var loadAsync = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        loadAsync.allowSceneActivation = false;
        
        // Waits in real time because the time scale may be zero here; allowing activation
        // afterward finishes the reload.
        yield return new WaitForSecondsRealtime(1f);

        loadAsync.allowSceneActivation = true;
    }
}
