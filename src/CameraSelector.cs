using System.Collections.Generic;
using UnityEngine;

public class CameraSelector : SingletonBehaviour<CameraSelector>
{
    [SerializeField] private List<GameObject> m_cameras = new();
    [SerializeField] private Transform m_runCameraAnchor;
    private GameObject m_activeCamera;

    /// <summary>
    /// Activates the camera with the given GameObject name and deactivates all others.
    /// </summary>
    public void SetActiveCamera(string cameraName)
    {
        foreach (GameObject camera in m_cameras)
        {
            camera.SetActive(camera.name == cameraName);
            if (camera.name == cameraName)
                m_activeCamera = camera;
        }
    }

    public GameObject GetActiveCamera()
    {
        return m_activeCamera;
    }

    public Transform GetRunCameraAnchor()
    {
        return m_runCameraAnchor;
    }
}
