/*
 * Logs a line naming the GameObject and the Unity callback each time the engine sends one of these
 * messages to the component, so attaching it to an object shows the order and frequency of
 * lifecycle, physics, rendering, input, networking and editor events in the console. Every handler
 * makes only that one Debug.Log call and ignores any arguments (OnRenderImage also passes the
 * camera's image on unchanged), so the component changes no game state. Because Update, FixedUpdate,
 * LateUpdate, OnGUI and the render callbacks fire every frame or physics step, the log keeps growing
 * while the component is active.
 */
using UnityEngine;

public class Lifetime : MonoBehaviour
{
#region MonoBehaviour Overrides
    /// <summary>
    /// Logged first, when the object is created or loaded, before OnEnable and Start.
    /// </summary>
    void Awake()
    {
        // Prefixing the name lets output from several objects carrying this component be told
        // apart.
        Debug.Log(name + ": Awake()");
    }

    /// <summary>
    /// Runs once per physics step rather than per frame, so it can log zero, one or several times
    /// between two Update lines.
    /// </summary>
    void FixedUpdate()
    {
        Debug.Log(name + ": FixedUpdate()");
    }

    void LateUpdate()
    {
        Debug.Log(name + ": LateUpdate()");
    }

    void OnAnimatorIK()
    {
        Debug.Log(name + ": OnAnimatorIK()");
    }

    void OnAnimatorMove()
    {
        Debug.Log(name + ": OnAnimatorMove()");
    }

    void OnApplicationFocus()
    {
        Debug.Log(name + ": OnApplicationFocus()");
    }

    void OnApplicationPause()
    {
        Debug.Log(name + ": OnApplicationPause()");
    }

    void OnApplicationQuit()
    {
        Debug.Log(name + ": OnApplicationQuit()");
    }

    void OnBecameInvisible()
    {
        Debug.Log(name + ": OnBecameInvisible()");
    }

    void OnBecameVisible()
    {
        Debug.Log(name + ": OnBecameVisible()");
    }

    /// <summary>
    /// Declared without the Collision argument, which Unity accepts, so only the event is logged
    /// and not its contacts.
    /// </summary>
    void OnCollisionEnter()
    {
        Debug.Log(name + ": OnCollisionEnter()");
    }

    void OnCollisionEnter2D()
    {
        Debug.Log(name + ": OnCollisionEnter2D()");
    }

    void OnCollisionExit()
    {
        Debug.Log(name + ": OnCollisionExit()");
    }

    void OnCollisionExit2D()
    {
        Debug.Log(name + ": OnCollisionExit2D()");
    }
    void OnCollisionStay()
    {
        Debug.Log(name + ": OnCollisionStay()");
    }

    void OnCollisionStay2D()
    {
        Debug.Log(name + ": OnCollisionStay2D()");
    }

    void OnConnectedToServer()
    {
        Debug.Log(name + ": OnConnectedToServer()");
    }

    void OnControllerColliderHit()
    {
        Debug.Log(name + ": OnControllerColliderHit()");
    }

    void OnDestroy()
    {
        Debug.Log(name + ": OnDestroy()");
    }

    void OnDisable()
    {
        Debug.Log(name + ": OnDisable()");
    }

    void OnDisconnectedFromServer()
    {
        Debug.Log(name + ": OnDisconnectedFromServer()");
    }

    /// <summary>
    /// Editor gizmo pass, logged on every scene view repaint, even outside play mode.
    /// </summary>
    void OnDrawGizmos()
    {
        Debug.Log(name + ": OnDrawGizmos()");
    }

    void OnDrawGizmosSelected()
    {
        Debug.Log(name + ": OnDrawGizmosSelected()");
    }

    void OnEnable()
    {
        Debug.Log(name + ": OnEnable()");
    }

    void OnFailedToConnect()
    {
        Debug.Log(name + ": OnFailedToConnect()");
    }

    void OnFailedToConnectToMasterServer()
    {
        Debug.Log(name + ": OnFailedToConnectToMasterServer()");
    }

    /// <summary>
    /// Can run several times per frame, once for each GUI event such as layout and repaint.
    /// </summary>
    void OnGUI()
    {
        Debug.Log(name + ": OnGUI()");
    }

    void OnJointBreak()
    {
        Debug.Log(name + ": OnJointBreak()");
    }

    void OnLevelWasLoaded()
    {
        Debug.Log(name + ": OnLevelWasLoaded()");
    }

    void OnMasterServerEvent()
    {
        Debug.Log(name + ": OnMasterServerEvent()");
    }

    void OnMouseDown()
    {
        Debug.Log(name + ": OnMouseDown()");
    }

    void OnMouseDrag()
    {
        Debug.Log(name + ": OnMouseDrag()");
    }

    void OnMouseEnter()
    {
        Debug.Log(name + ": OnMouseEnter()");
    }

    void OnMouseExit()
    {
        Debug.Log(name + ": OnMouseExit()");
    }

    void OnMouseOver()
    {
        Debug.Log(name + ": OnMouseOver()");
    }

    void OnMouseUp()
    {
        Debug.Log(name + ": OnMouseUp()");
    }

    void OnMouseUpAsButton()
    {
        Debug.Log(name + ": OnMouseUpAsButton()");
    }

    /// <summary>
    /// The NetworkingShim argument is received but not read.
    /// </summary>
    void OnNetworkInstantiate(NetworkingShim.NetworkMessageInfo info)
    {
        Debug.Log(name + ": OnNetworkInstantiate()");
    }

    void OnParticleCollision()
    {
        Debug.Log(name + ": OnParticleCollision()");
    }

    void OnPlayerConnected()
    {
        Debug.Log(name + ": OnPlayerConnected()");
    }

    void OnPlayerDisconnected()
    {
        Debug.Log(name + ": OnPlayerDisconnected()");
    }

    void OnPostRender()
    {
        Debug.Log(name + ": OnPostRender()");
    }

    void OnPreCull()
    {
        Debug.Log(name + ": OnPreCull()");
    }

    void OnPreRender()
    {
        Debug.Log(name + ": OnPreRender()");
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Debug.Log(name + ": OnRenderImage()");
        Graphics.Blit(source, destination);
    }

    void OnRenderObject()
    {
        Debug.Log(name + ": OnRenderObject()");
    }

    void OnSerializeNetworkView(NetworkingShim.BitStream stream, NetworkingShim.NetworkMessageInfo info)
    {
        Debug.Log(name + ": OnSerializeNetworkView()");
    }

    void OnServerInitialized()
    {
        Debug.Log(name + ": OnServerInitialized()");
    }

    void OnTriggerEnter()
    {
        Debug.Log(name + ": OnTriggerEnter()");
    }

    void OnTriggerEnter2D()
    {
        Debug.Log(name + ": OnTriggerEnter2D()");
    }

    void OnTriggerExit()
    {
        Debug.Log(name + ": OnTriggerExit()");
    }

    void OnTriggerExit2D()
    {
        Debug.Log(name + ": OnTriggerExit2D()");
    }

    void OnTriggerStay()
    {
        Debug.Log(name + ": OnTriggerStay()");
    }

    void OnTriggerStay2D()
    {
        Debug.Log(name + ": OnTriggerStay2D()");
    }

    /// <summary>
    /// Called in the editor when the script loads or an inspector value changes.
    /// </summary>
    void OnValidate()
    {
        Debug.Log(name + ": OnValidate()");
    }

    void OnWillRenderObject()
    {
        Debug.Log(name + ": OnWillRenderObject()");
    }

    /// <summary>
    /// Called in the editor when the component is first added or reset from its menu.
    /// </summary>
    void Reset()
    {
        Debug.Log(name + ": Reset()");
    }

    /// <summary>
    /// Runs once, before the first Update, and only if the component is enabled.
    /// </summary>
    void Start()
    {
        Debug.Log(name + ": Start()");
    }

    void Update()
    {
        Debug.Log(name + ": Update()");
    }

#endregion
}
