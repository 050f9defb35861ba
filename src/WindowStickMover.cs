/*
 * The arrow keys move two corner objects in mirror image about the parent, to ext and -ext. Keypad
 * plus and minus change the step by a factor of ten, and keypad 5 saves ext and step to ext.txt.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class WindowStickMover : MonoBehaviour {

	public GameObject[] m_Corners;
	public float scale = 10;
	public float step= 1;
	public Vector3 ext = Vector3.zero;

	// Use this for initialization
	void Start () {
		scale = this.transform.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.UpArrow)) {
			ext += Vector3.up * step;
		}
		if (Input.GetKeyDown (KeyCode.DownArrow)) {
			ext -= Vector3.up * step;
		}
		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			ext += Vector3.right * step;
		}
		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			ext -= Vector3.right * step;
		}
		if (Input.GetKeyDown (KeyCode.KeypadPlus)) {
			// Dividing by 0.1 multiplies by ten, so a step of 1 becomes 10; minus divides it by
			// ten again.
			step /= 0.1f;
		}
		if (Input.GetKeyDown (KeyCode.KeypadMinus)) {
			step *= 0.1f;
		}
		if (Input.GetKeyDown (KeyCode.Keypad5)) {
			Save();
		}
		m_Corners[0].transform.localPosition = ext;
		m_Corners[1].transform.localPosition = -ext;
	}
	void Save(){
		string persist = "";
		persist += "e:" + ext.ToString ("F8") + "\n" + step.ToString ("F8");
		using(FileStream s = File.Create("ext.txt")){
			byte[] bytes = new UTF8Encoding(true).GetBytes(persist);
			s.Write(bytes, 0, bytes.Length);
		}
	}
}
