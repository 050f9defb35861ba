/*
 * Makes a projector that follows this object every LateUpdate and takes the rotation of the first
 * Light found, so its shadow falls along the light's direction. The instance is hidden, not saved,
 * and destroyed along with this component.
 */
using UnityEngine;

public class ProjectorShadow : MonoBehaviour
{
    //For pseudo real-time shadows

    public GameObject m_ProjectorPrefab;
    private GameObject m_ProjectorInstance;
    private Light m_Light;

    void Start()
    {
        m_ProjectorInstance = GameObject.Instantiate(m_ProjectorPrefab);
        m_ProjectorInstance.hideFlags = HideFlags.HideAndDontSave;
        m_Light = FindObjectOfType<Light>();
    }

    void LateUpdate()
    {
        m_ProjectorInstance.transform.position = transform.position;
        m_ProjectorInstance.transform.rotation = m_Light.transform.rotation;
    }

    void OnDestroy()
    {
        GameObject.Destroy(m_ProjectorInstance);
    }
}
