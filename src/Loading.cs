/*
 * Plays the boot loading screen. On the first Update a coroutine waits briefly and starts loading
 * scene 1 with activation held back. The disclaimer then stays for up to 30 seconds or until any
 * key is pressed. After the disclaimer fades, the logo parts spin and pulse in a loop until the
 * load is done. Activation is allowed at the end of a cycle once progress reaches 0.85, and the
 * panel fades last.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    [SerializeField] private Image m_background;
    [SerializeField] private Image m_logo;
    [SerializeField] private Image m_logo_part1;
    [SerializeField] private Image m_logo_part2;
    [SerializeField] private Image m_panel;
    [SerializeField] private TextMeshProUGUI m_disclaimer;
    /// <summary>
    /// Ensures the coroutine starts only once, on the first Update.
    /// </summary>
    private bool m_started;

    private void Awake()
    {
        // The CanvasRenderer alpha is zeroed, so the later CrossFadeAlpha calls, which tween that
        // alpha, fade the logo in from nothing.
        m_logo.canvasRenderer.SetAlpha(0.0f);
        m_logo_part1.canvasRenderer.SetAlpha(0.0f);
        m_logo_part2.canvasRenderer.SetAlpha(0.0f);
    }

    private void Start()
    {

    }

    private void Update()
    {
        if(!m_started)
        {
            StartCoroutine(LoadingRoutine());
            m_started = true;
        }
    }

    private IEnumerator LoadingRoutine()
    {
        yield return new WaitForSeconds(0.2f);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);
        // With activation held, Unity's load stops at progress 0.9 and isDone stays false until
        // activation is allowed.
        asyncLoad.allowSceneActivation = false;

        float disclaimerTime = 30.0f;
        // Any key ends the wait early by forcing the timer below zero.
        while(disclaimerTime > 0.0f)
        {
            if(Input.anyKeyDown)
                disclaimerTime = -1.0f;
            else
                disclaimerTime -= Time.deltaTime;
            yield return null;
        }
        m_disclaimer.CrossFadeAlpha(0.0f, 0.2f, false);
        yield return new WaitForSeconds(0.5f);

        // Loading screen animation
        m_background.CrossFadeAlpha(0.0f, 1.0f, false);
        m_logo.CrossFadeAlpha(1.0f, 2.0f, false);

        // Acts like a do-while: the animation body runs at least once.
        bool first = false;
        while(!first || !asyncLoad.isDone)
        {
            first = true;
            // 1st
            m_logo_part1.CrossFadeAlpha(1.0f, 0.5f, false);
            m_logo_part2.CrossFadeAlpha(1.0f, 0.5f, false);
            yield return new WaitForSeconds(1.2f);
            m_logo.CrossFadeAlpha(0.65f, 1.0f, false);
            m_logo_part1.CrossFadeAlpha(0.4f, 0.25f, false);
            m_logo_part2.CrossFadeAlpha(0.4f, 0.25f, false);
            // First half: part 1 turns 60 degrees clockwise and part 2 60 counter-clockwise over
            // 0.15 s, since t rises by deltaTime/0.15 each frame.
            float rotation1 = m_logo_part1.transform.eulerAngles.z;
            float rotation2 = m_logo_part2.transform.eulerAngles.z;
            float desiredRotation1 = rotation1 - 60.0f;
            float desiredRotation2 = rotation2 + 60.0f;
            float t = 0.0f;
            while(t < 1.0f)
            {
                m_logo_part1.transform.eulerAngles = new Vector3(m_logo_part1.transform.eulerAngles.x, m_logo_part1.transform.eulerAngles.y, Mathf.LerpAngle(rotation1, desiredRotation1, t));
                m_logo_part2.transform.eulerAngles = new Vector3(m_logo_part2.transform.eulerAngles.x, m_logo_part2.transform.eulerAngles.y, Mathf.LerpAngle(rotation2, desiredRotation2, t));
                yield return null;
                t += Time.deltaTime / 0.15f;
            }
            // t usually overshoots 1, so the exact target angles are set after the loop.
            m_logo_part1.transform.eulerAngles = new Vector3(m_logo_part1.transform.eulerAngles.x, m_logo_part1.transform.eulerAngles.y, desiredRotation1);
            m_logo_part2.transform.eulerAngles = new Vector3(m_logo_part2.transform.eulerAngles.x, m_logo_part2.transform.eulerAngles.y, desiredRotation2);
            m_logo_part1.CrossFadeAlpha(1.0f, 1.0f, false);
            m_logo_part2.CrossFadeAlpha(1.0f, 1.0f, false);
            yield return new WaitForSeconds(0.55f);

            // 2nd
            m_logo_part1.CrossFadeAlpha(0.4f, 0.25f, false);
            m_logo_part2.CrossFadeAlpha(0.4f, 0.25f, false);
            // The variables are reused so the second turn starts from the current angles and keeps
            // the same directions: part 1 at 0 goes to -60 and then -120, and part 2 to +60 and
            // then +120.
            desiredRotation2 = m_logo_part1.transform.eulerAngles.z;
            desiredRotation1 = m_logo_part2.transform.eulerAngles.z;
            rotation2 = desiredRotation2 - 60.0f;
            rotation1 = desiredRotation1 + 60.0f;
            t = 0.0f;
            while (t < 1.0f)
            {
                m_logo_part1.transform.eulerAngles = new Vector3(m_logo_part1.transform.eulerAngles.x, m_logo_part1.transform.eulerAngles.y, Mathf.LerpAngle(desiredRotation2, rotation2, t));
                m_logo_part2.transform.eulerAngles = new Vector3(m_logo_part2.transform.eulerAngles.x, m_logo_part2.transform.eulerAngles.y, Mathf.LerpAngle(desiredRotation1, rotation1, t));
                yield return null;
                t += Time.deltaTime / 0.15f;
            }
            m_logo_part1.transform.eulerAngles = new Vector3(m_logo_part1.transform.eulerAngles.x, m_logo_part1.transform.eulerAngles.y, rotation2);
            m_logo_part2.transform.eulerAngles = new Vector3(m_logo_part2.transform.eulerAngles.x, m_logo_part2.transform.eulerAngles.y, rotation1);
            m_logo_part1.CrossFadeAlpha(1.0f, 1.0f, false);
            m_logo_part2.CrossFadeAlpha(1.0f, 1.0f, false);
            m_logo_part1.CrossFadeAlpha(1.0f, 0.5f, false);
            m_logo_part2.CrossFadeAlpha(1.0f, 0.5f, false);
            m_logo.CrossFadeAlpha(1.0f, 1.0f, false);
            // Held loads report at most 0.9, so 0.85 is reached once the data is ready; isDone
            // then turns true and the loop ends at its next check.
            if(asyncLoad.progress >= 0.85f)
                asyncLoad.allowSceneActivation = true;
        }

        m_panel.CrossFadeAlpha(0.0f, 1.0f, false);
    }
}
