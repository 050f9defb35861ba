using UnityEngine;

///
/// Wave is used to visualize a sin/cos wave.
/// It's reccommended that the object this script is attached to be the parent of a series of sub prefabs.
///
public class Wave : MonoBehaviour {

	public GameObject SectionPrefab;

    public float Frequency = 1;     // Larger leads to smaller playing sections
    public float Amplitude = 1;     // Bigger leads to taller wave
    public float Scale = 1;         // How many seconds of music to represent per, a bigger number stretches the wave across more time
    public float Length = 10f;
    public int Divisions = 40;      // More divisions leads to a smoother visualization
    public float Width = 1;
    public float Thickness = 0.1f;

	private float _length = 0f;     // The length of the wave in seconds
	private int _divisions = 0;     // The amount of objects that represent the sin/cos wave
	private float _deltaTime;       // Time interval between datapoints on the sin wave
	private float[] _vals;
	private GameObject[] _sections;
	private MeshCollider _collider;
	private float _timeSinceStartup;
	
	// Use this for initialization
	void Awake () {
		QualitySettings.vSyncCount = 0;  // VSync must be disabled
		QualitySettings.maxQueuedFrames = 0;
		Application.targetFrameRate = 60;
		Application.runInBackground = true;
		_collider = gameObject.AddComponent<MeshCollider>();
	}
	void Start () {
		CheckUpdatedValues();
	}
	void FixedUpdate () {
		CheckUpdatedValues ();
		GetTimeSinceStartup();

		// Calculate and update the positions of the wave indicator sections
		Vector3 worldPos = transform.position;      // The world position of the containing parent object
		Vector3 worldUp = transform.up;             // The world up direction of the containing object
		Quaternion worldRot = transform.rotation;   // The direction the containing object is oriented in the world
		Matrix4x4 toWorld = transform.localToWorldMatrix;

		float scaledDeltaTime = _deltaTime * Scale;

        // Fill the _vals array with the next segment of data points
		float w = 0;
		for (int i = 0; i < _vals.Length; ++i) {
			_vals[i] = Function(w);
			w += _deltaTime;
		}

		float x1 = 0;
		float x2 = 0;
		for (int i = 1; i < _vals.Length; ++i) {
			x1 = x2;
			x2 += scaledDeltaTime;

            // Data points
			Vector3 p1 = new Vector3(x1, _vals[i-1], 0f);
			Vector3 p2 = new Vector3(x2, _vals[i], 0f);

            // Position the wave mesh between its two datapoints
			Vector3 dir = p2 - p1;
			Vector3 meanPoint = p1 + dir * 0.5f;
            float mag = dir.magnitude;
			p1 = toWorld.MultiplyPoint3x4(p1);
			p2 = toWorld.MultiplyPoint3x4(p2);
			meanPoint = toWorld.MultiplyPoint3x4(meanPoint);
			
            // Scale the wave mesh along its Z axis only by the distance between the next two datapoints
			_sections[i-1].transform.localScale = new Vector3(Width, Thickness, mag);
			var tr = _sections[i-1].transform;
			tr.position = meanPoint;
			tr.rotation = Quaternion.LookRotation(worldRot * dir, worldUp);
		}
	}

	void OnDrawGizmos () {
		CheckUpdatedValues ();
		GetTimeSinceStartup ();
        Matrix4x4 toWorld = transform.localToWorldMatrix;
		
        float scaledDeltaTime = _deltaTime * Scale;
        float x1 = 0;
        float x2 = 0;

        float w = 0;

		for (int i = 1; i < _divisions; ++i) {
			x1 = x2;
			x2 += scaledDeltaTime;
			var v1 = Function(w);
			var v2 = Function(w+_deltaTime);
			w += _deltaTime;
	
			Vector3 p1 = new Vector3(x1, v1);
			Vector3 p2 = new Vector3(x2, v2);
	
			p1 = toWorld.MultiplyPoint3x4(p1);
			p2 = toWorld.MultiplyPoint3x4(p2);
	
			Gizmos.DrawLine(p1, p2);
		}
	}

    // The sin/cos function
	float Function (float timeOffset) {
		return Mathf.Sin((timeOffset+_timeSinceStartup) * Frequency) 
            * Amplitude
            * Mathf.Sin(Mathf.InverseLerp(0, Length, timeOffset) * Mathf.PI);
	}

	void GetTimeSinceStartup() {
		if (Application.isPlaying) {
			_timeSinceStartup = Game_Marbles.time; // Hold position of the wave in scene space
		}
	}

	void CheckUpdatedValues() {
		bool changed = false;

		if (_divisions != Divisions && Divisions > 0) {
			_divisions = Divisions;
			changed = true;
		}

		if (_length != Length) {
			_length = Length;
			changed = true;
		}

		if (changed) {
			_deltaTime = _length/_divisions;
			if (Application.isPlaying) {
				_vals = new float[_divisions+1];
				ResizeSections();
			}
		}
	}

	void ResizeSections() {
		if (_sections == null) {
			_sections = new GameObject[_divisions];
			for (int i = 0; i < _divisions; ++i) {
				_sections[i] = NewSection();
			}
		}
		else if (_sections.Length < _divisions) {
			GameObject[] temp = new GameObject[_divisions];
			for (int i = 0; i < _divisions; ++i) {
				if (i < _sections.Length) {
					temp[i] = _sections[i];
					temp[i].SetActive(true);
				}
				else {
					temp[i] = NewSection();
				}
			}
			_sections = temp;
		}
		else if (_sections.Length > _divisions) {
			for (int i = 0; i < _sections.Length; ++i) {
				if (i >= _divisions) {
					_sections[i].SetActive(false);
				}
				else {
					_sections[i].SetActive(true);
				}
			}
		}
	}

    // Create a new wave mesh section
	GameObject NewSection () {
        GameObject go = GameObject.Instantiate(SectionPrefab);
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one; // Uniform scale: length before the parent object's scale is applied
		go.layer = this.gameObject.layer;

        return go;
    }
}
