/*
 * Registers this spinner with SpinnerManager under localId on Start and sets its view to
 * unreliable state sync. On clients it removes the hinge joint and rigidbody from its parent, and
 * the collider and rigidbody from itself, so the spinner does no physics of its own there.
 */
using UnityEngine;
using NetworkingShim;

public class SpinnerSync : MonoBehaviour
{
    public int localId = -1;

    void Start()
    {
        SpinnerManager.Register(localId, this);

        if (TryGetComponent(out NetworkView nv))
        {
            nv.stateSynchronization = NetworkStateSynchronization.Unreliable;
        }

        // Clientside don't do anything.
        if (Network.isClient)
        {
            GameObject.Destroy(transform.parent.GetComponent<HingeJoint>());
            GameObject.Destroy(transform.parent.GetComponent<Rigidbody>());

            GameObject.Destroy(GetComponent<Collider>());
            GameObject.Destroy(GetComponent<Rigidbody>());
        }
    }

    void Reset()
    {
    }
}
