/*
 * Darkens its own material to 80 percent once. Each frame after that, it drifts by m_vVelocity
 * with a slow downward pull, spins by m_vRotation degrees per second and squashes along Z.
 */
using UnityEngine;

public class FlyAway : MonoBehaviour {
	public Vector3 m_vVelocity;
	public Vector3 m_vRotation;
	
	// Use this for initialization.
  void Start() {
  	// Darken the color.
		Color c = GetComponent<Renderer>().material.GetColor("_Color");
		c.r *= 0.8f;
		c.g *= 0.8f;
		c.b *= 0.8f;
		GetComponent<Renderer>().material.SetColor("_Color",c);
	}
  
  // Update is called once per frame.
  void Update() {
    m_vVelocity.y -= 0.1f * Time.deltaTime;
    transform.localPosition += m_vVelocity * Time.deltaTime;
    transform.Rotate( m_vRotation * Time.deltaTime );
    
    Vector3 currentScale = transform.localScale;
    currentScale.z *= ( 1.0f - 0.2f * Time.deltaTime);
    transform.localScale = currentScale;
  }
}
