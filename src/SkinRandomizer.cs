/*
 * Swaps the visible skin and head attachment for a random child of each root, hiding the previous
 * choice first; a missing root leaves that part unchanged.
 */
using UnityEngine;

public class SkinRandomizer : MonoBehaviour
{
    [SerializeField] private Transform m_skinRoot;
    [SerializeField] private Transform m_skinCurrent;

    [SerializeField] private Transform m_headAttachmentRoot;
    [SerializeField] private Transform m_headAttachmentCurrent;
    
    public void RandomizeSkin()
    {
        if (m_skinRoot != null)
        {
            m_skinCurrent?.gameObject.SetActive(false);
            // The root needs at least one child. The same child can be picked again, and it is
            // then hidden and shown again.
            m_skinCurrent = m_skinRoot.GetChild(Random.Range(0, m_skinRoot.childCount));
            m_skinCurrent?.gameObject.SetActive(true);
        }

        if (m_headAttachmentRoot != null)
        {
            m_headAttachmentCurrent?.gameObject.SetActive(false);
            m_headAttachmentCurrent = m_headAttachmentRoot.GetChild(Random.Range(0, m_headAttachmentRoot.childCount));
            m_headAttachmentCurrent?.gameObject.SetActive(true);
        }
    }
}
