using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "GameStates/Results", fileName = "GameStateResults")]
public class GameStateResults : GameState
{
    /// <summary>
    /// Longer than the music's fade-out, so the ending scene starts in silence.
    /// </summary>
    [SerializeField] private float m_endingDelaySec = 3.0f;
    private float m_endingTimer;
    private bool m_isEnding;
    private bool m_endingLoaded;

    public override void Enter()
    {
        m_endingLoaded = false;
        CountersSystem countersSystem = SingletonBehaviour<CountersSystem>.Instance;
        // Reaching the last fortpost, the Area, ends the game.
        m_isEnding = countersSystem.GetCurrentFortpostIndex() == countersSystem.GetFortpostsCount() - 1;
        if (!m_isEnding)
            return;
        RunTimer runTimer = SingletonBehaviour<UISystem>.Instance.GetRunTimer();
        runTimer.SetFortpost(countersSystem.GetCurrentFortpostIndex());
        runTimer.SetTimerStarted(false);
        CountersSystem.GameSeconds = runTimer.GetTime();
        SingletonBehaviour<SoundSystem>.Instance?.SetEnding();
        m_endingTimer = m_endingDelaySec;
    }

    public override void Update()
    {
        if (!m_isEnding || m_endingLoaded)
            return;
        m_endingTimer -= Time.deltaTime;
        if (m_endingTimer <= 0.0f)
        {
            SceneManager.LoadScene(2);
            m_endingLoaded = true;
        }
    }

    public override Type GetTransition()
    {
        return m_isEnding ? null : typeof(GameStatePreparation);
    }
}
