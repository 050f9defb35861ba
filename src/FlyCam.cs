using UnityEngine;

public class FlyCam : MonoBehaviour {

	public float speed = 1;
	public float speedBoost = 5;
	Vector3 mousePos;
	float x,y;

	// Use this for initialization
	void Start () {
		Vector3 worldRot = this.transform.rotation.eulerAngles;
		x = worldRot.y;
		y = worldRot.x;
	}
	
	// Update is called once per frame
	void Update () {

		float _speed = speed;
		if (Input.GetKey (KeyCode.LeftShift)) {
			_speed *= speedBoost;
		}
		if (Input.GetKey (KeyCode.W)) {
			this.transform.position += this.transform.forward * _speed;
		}
		if (Input.GetKey (KeyCode.S)) {
			this.transform.position += -this.transform.forward * _speed;
		}
		if (Input.GetKey (KeyCode.A)) {
			this.transform.position += -this.transform.right * _speed;
		}
		if (Input.GetKey (KeyCode.D)) {
			this.transform.position += this.transform.right * _speed;
		}

		//if the right mouse button is pressed, rotate the camera based on the mouse drag
		if(Input.GetMouseButton(1)){
			
			//if this is the first mouse down, update set variables
			if(Input.GetMouseButtonDown(1)){
				mousePos = Input.mousePosition;
			}
			
			//calculate a vector equal to the amount the mouse moved this frame
			Vector3 dMouse = Input.mousePosition-mousePos;
			
			//record the current position for the next frame
			mousePos = Input.mousePosition;
			
			//directly change the camera rotation
			x += dMouse.x * 0.1f;
			y += -dMouse.y * 0.1f;
			this.transform.rotation = Quaternion.Euler (y, x, 0);
		}
	}
}
