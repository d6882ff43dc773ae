using UnityEngine;

public class Fortpost : MonoBehaviour
{
    [SerializeField] private Transform m_startAnchor;
    [SerializeField] private Transform m_endAnchor;
    [SerializeField] private int m_startMeters;

    public Transform GetStartAnchor()
    {
        return m_startAnchor;
    }

    public Transform GetEndAnchor()
    {
        return m_endAnchor;
    }

    public int GetStartMeters()
    {
        return m_startMeters;
    }
}
