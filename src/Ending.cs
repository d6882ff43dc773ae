/*
 * Runs the ending scene. Awake starts the outro cinematic music, schedules the result music 69
 * seconds later and fills the result texts from CountersSystem's static totals. When the
 * PlayableDirector stops, the results panel becomes interactive, the cursor is shown and the panel
 * fades in. A button handler then loads scene 0.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class Ending : MonoBehaviour
{
    [SerializeField] private PlayableDirector m_director;
    [SerializeField] private CanvasGroup m_resultCanvasGroup;
    [SerializeField] private TextMeshProUGUI m_timeToReachAreaText;
    [SerializeField] private TextMeshProUGUI m_humanDeathsText;
    [SerializeField] private TextMeshProUGUI m_hypeCreatedText;

    private void Awake()
    {
        m_director.stopped += OnPlayableDirectorStopped;
        SingletonBehaviour<SoundSystem>.Instance?.PlayOutroCinematicMusic();
        StartCoroutine(OutroResultMusicRoutine());
        System.TimeSpan t = System.TimeSpan.FromSeconds(CountersSystem.GameSeconds);
        // TotalMinutes is truncated by the int cast and Seconds is the remainder, so 125 game
        // seconds read "2 minutes 5 seconds".
        m_timeToReachAreaText.text = (int)t.TotalMinutes + " minutes " + t.Seconds + " seconds";
        m_humanDeathsText.text = CountersSystem.Deaths.ToString() + " deaths";
        m_hypeCreatedText.text = CountersSystem.HypeCreated.ToString() + " of billions followers <br>all over the galaxy";
    }

    private void OnDestroy()
    {
        // Unsubscribing here stops the director from calling back into a destroyed component.
        m_director.stopped -= OnPlayableDirectorStopped;
    }

    private void OnPlayableDirectorStopped(PlayableDirector aDirector)
    {
        StartCoroutine(ShowMatchResultsRoutine());
    }
 
    private IEnumerator ShowMatchResultsRoutine()
    {
        m_resultCanvasGroup.interactable = true;
        m_resultCanvasGroup.blocksRaycasts = true;
        Cursor.visible = true;
        while(m_resultCanvasGroup.alpha < 1.0f)
        {
            // Alpha rises 1 per second, so a panel starting at 0 takes about one second; the final
            // assignment below pins it to exactly 1 after the last step overshoots.
            m_resultCanvasGroup.alpha += 1.0f * Time.deltaTime;
            yield return null;
        }
        m_resultCanvasGroup.alpha = 1.0f;
    }

    private IEnumerator OutroResultMusicRoutine()
    {
        yield return new WaitForSeconds(69.0f);
        SingletonBehaviour<SoundSystem>.Instance?.PlayOutroResultMusic();
    }

    public void OnBackToMenu()
    {
        SceneManager.LoadScene(0);
    }
}
