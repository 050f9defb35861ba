using System.Collections.Generic;
using UnityEngine;

public class Portal : MonoBehaviour
{
    public Portal m_OtherPortal;

    private List<GameObject> m_ObjectsToIgnore = new List<GameObject>();
    
    private void LateUpdate()
    {
        m_ObjectsToIgnore.RemoveAll(o => o == null);
    }

    private void OnTriggerEnter(Collider c)
    {
        GameObject found = m_ObjectsToIgnore.Find(o => o == c.gameObject);
        if (found != null) { return; }

        m_OtherPortal.PortalObject(c.gameObject, this);
    }

    private void OnTriggerExit(Collider c)
    {
        m_ObjectsToIgnore.RemoveAll(o => o == c.gameObject);
    }

    public void PortalObject(GameObject obj, Portal from)
    {
        // Potentially could store source of previous portal used.
        // This could cause a weird loop of calls and pingpong entering objects.
        m_ObjectsToIgnore.Add(obj);

        obj.transform.position = this.transform.position + obj.transform.position - from.transform.position;

        // Change direction to come out of other portal.
        Vector3 dir = from.transform.InverseTransformDirection(obj.GetComponent<Rigidbody>().velocity);
        obj.GetComponent<Rigidbody>().velocity = this.transform.TransformDirection(-dir);
    }
}
