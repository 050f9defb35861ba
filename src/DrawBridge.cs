/*
 * Drives a bridge's local Z rotation. While the trigger is down (or, with m_Reverse set, while it
 * is up), the angle moves at m_DownRate, and otherwise at m_UpRate. In both cases it is clamped
 * between m_UpAngle and m_DownAngle.
 */
using UnityEngine;

public class DrawBridge : MonoBehaviour {
  public float m_UpAngle = 90.0f;
  public float m_DownAngle;
  public float m_DownRate = -5.0f;
  public float m_UpRate = 15.0f;

  public bool m_Reverse;

  public Transform m_BridgeTransform;
  public Trigger m_Trigger;

  private float m_Angle;

  void Awake() {
  }

  // Use this for initialization
  void Start () {
    m_Angle = m_UpAngle;
  }
  
  // Update is called once per frame
  void Update () {
    if ((m_Trigger == null) || (m_BridgeTransform == null)) {
      return;
    }

    if (m_Trigger.IsDown() != m_Reverse) {
      m_Angle += m_DownRate * Time.deltaTime;
    } else {
      m_Angle += m_UpRate * Time.deltaTime;
    }

    // Taking min and max lets either angle be the larger one, and with the defaults the range is 0
    // to 90.
    float min = Mathf.Min(m_UpAngle, m_DownAngle);
    float max = Mathf.Max(m_UpAngle, m_DownAngle);

    m_Angle = Mathf.Clamp(m_Angle, min, max);

    m_BridgeTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_Angle);
  } //end Update()

  // Called late.
  void LateUpdate() {
  }
}
