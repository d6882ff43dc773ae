/*
 * Shows or hides a CanvasGroup: SetActive sets interactivity and raycast blocking at once, and
 * alpha either jumps to 0 or 1 or moves there in Update at 5 units per second.
 */
using UnityEngine;

public class CanvasUIGroup : MonoBehaviour
{
    private CanvasGroup m_canvasGroup;
    private float m_desiredAlpha;
    private bool m_animate = false;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetActive(bool value, bool animate)
    {
        m_desiredAlpha = value ? 1.0f : 0.0f;
        m_canvasGroup.interactable = value;
        m_canvasGroup.blocksRaycasts = value;
        m_animate = animate;
        // A non-animated call also ends any fade in progress, because Update only moves alpha
        // while m_animate is set.
        if(!m_animate)
            m_canvasGroup.alpha = m_desiredAlpha;
    }

    private void Update()
    {
        if(m_animate)
            m_canvasGroup.alpha = Mathf.MoveTowards(m_canvasGroup.alpha, m_desiredAlpha, 5.0f * Time.deltaTime);
    }
}
