/*
 * Plays music on one AudioSource, and only the singleton instance persists across scenes while
 * other copies are destroyed after a scene loads. Each play method sets its own volume, and the
 * same clip is not restarted. SetEnding fades the source out and blocks new music until
 * PlayOutroCinematicMusic clears the lock. Volumes are stored as 0–100 in PlayerPrefs and sent to
 * the mixer in decibels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine;

public class SoundSystem : SingletonBehaviour<SoundSystem>
{
    private AudioSource m_audioSource;
    [SerializeField] private AudioMixer m_masterMixer;
    [SerializeField] private List<AudioClip> m_runMusic = new List<AudioClip>();
    [SerializeField] private AudioClip m_preparationMusic;
    [SerializeField] private AudioClip m_ourtoCinematicMusic;
    [SerializeField] private AudioClip m_ourtoResultMusic;
    private bool m_isEnding = false;
    private Coroutine m_endingRoutine;

    private void Awake()
    {
        // Only the registered instance is kept across scene loads; a duplicate is removed in
        // OnLevelFinishedLoading.
        if (Instance == this)
            DontDestroyOnLoad(this);
        m_audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        // Reapplies the saved volumes to the mixer on startup; an unset key reads as 100, which
        // maps to 0 dB.
        SetVolume("volumeMusic", GetVolume("volumeMusic"));
        SetVolume("volumeSFX", GetVolume("volumeSFX"));
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if (Instance != this)
            Destroy(gameObject);
    }

    public void PlayPreparationMusic()
    {
        PlayMusicInternal(m_preparationMusic);
        m_audioSource.volume = 0.4f;
    }

    public void PlayRunMusic(int fortPostIdx)
    {
        // fortPostIdx must be a valid index into m_runMusic.
        PlayMusicInternal(m_runMusic[fortPostIdx]);
        m_audioSource.volume = 0.4f;
    }

    public void PlayOutroCinematicMusic()
    {
        // This clears the fade-out lock and stops the fade so the ending music can play after
        // SetEnding.
        m_isEnding = false;
        if (m_endingRoutine != null)
            StopCoroutine(m_endingRoutine);
        PlayMusicInternal(m_ourtoCinematicMusic);
        m_audioSource.volume = 1.0f;
        m_audioSource.loop = false;
    }

    public void PlayOutroResultMusic()
    {
        PlayMusicInternal(m_ourtoResultMusic);
        m_audioSource.volume = 0.7f;
        m_audioSource.loop = true;
    }

    private void PlayMusicInternal(AudioClip musicClip)
    {
        if(m_isEnding)
            return;
        // Requesting the clip that is already assigned leaves playback running without a restart,
        // although callers still reset the volume.
        if(m_audioSource.clip != musicClip)
        {
            m_audioSource.clip = musicClip;
            m_audioSource.Play();
        }
    }

    public void SetEnding()
    {
        m_isEnding = true;
        m_endingRoutine = StartCoroutine(EndingRoutine());
    }

    private IEnumerator EndingRoutine()
    {
        // Volume falls 2 per second, so from 0.4 the fade takes about 0.2 s; AudioSource volume
        // cannot go below 0, so the loop ends there.
        while(m_audioSource.volume > 0.0f)
        {
            m_audioSource.volume -= 2.0f * Time.deltaTime;
            yield return null;
        }
    }

    public int GetVolume(string key)
    {
        // A key that was never saved reads as full volume, 100.
        return PlayerPrefs.GetInt(key, 100);
    }

    public void SetVolume(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);

        // audio mixer goes from -80 decibel  ... 0 decibel
        var clampedValue = Mathf.Clamp(value / 100.0f, 0.0001f, 1.0f);
        m_masterMixer.SetFloat(key, Mathf.Log10(clampedValue) * 20);
    }
}
