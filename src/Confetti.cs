/*
 * Gives each confetti piece a random colour from m_ColorList in Awake. Random.Range's exclusive
 * upper bound keeps the index valid, but the list must be non-empty.
 */
using UnityEngine;

public class Confetti : MonoBehaviour {
	public Color[] m_ColorList;

	// Use this for initialization
	void Awake() {
    int randoIdx = Random.Range(0, m_ColorList.Length);
    GetComponent<Renderer>().material.color = m_ColorList[randoIdx];
	}
  
  // Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start () {}
  
  // Update is called once per frame
  void Update () {}
}
