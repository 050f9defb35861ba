/*
 * Spawns the spin effect prefab at the spinner's position whenever any collider enters its
 * trigger, provided a prefab is set.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    public GameObject m_FxSpinPrefab;
    public Transform m_SpinPanel;

    void OnTriggerEnter(Collider c)
    {
        Ding();
    }

    void Ding()
    {
        if (m_FxSpinPrefab != null)
        {
            GameObject FXObject = GameObject.Instantiate(m_FxSpinPrefab);
            FXObject.transform.position = this.transform.position;
        }
    }
}
