/*
 * Flies an object along its own rotating forward axis. Once it climbs to rewindY, it respawns
 * lower with a fresh random size, depth, speed and spin, giving an endless loop.
 */
using UnityEngine;

public class RocketWand : MonoBehaviour {
	public Vector3 minRotationPerSecond = new Vector3(0, 0, 30);
	public Vector3 maxRotationPerSecond = new Vector3(0, 0, 45);

	public float forwardVelocity = 0.2f;
	public float baseScale = 5;
	public float spawnY = -2;
	public float rewindY = 3;
	public float randomMin = 0.5f;
	public float randomMax = 1.5f;
	public float minX = -4;
	public float maxX = 2;
	public float zRange = 20;
	public bool useUnscaledTime = false;

	private float _currentVelocity;
	private Vector3 _currentRotation;
	private float _baseZ;


	/// <summary>
	/// One random factor drives scale, depth and speed together. A factor of 1.5 makes the object
	/// 1.5 times larger, 1.5 times faster and 1.5 × zRange behind its start depth.
	/// </summary>
	void Rewind(bool firstSpawn) {
		var transform = gameObject.transform;
		// Randomize scale and move
		var random = UnityEngine.Random.Range(randomMin, randomMax);
		transform.localScale = new Vector3(baseScale, baseScale, baseScale) * random;
		Vector3 position = new Vector3(UnityEngine.Random.Range(minX, maxX), spawnY, _baseZ + random * (-zRange));
		if (firstSpawn) {
			// Only the first spawn is shifted diagonally by a random amount, so objects that start
			// together begin spread out along their path.
			float difference = UnityEngine.Random.Range(spawnY, rewindY);
			position += new Vector3(difference, difference, 0);
		}
		transform.position = position;
		_currentVelocity = forwardVelocity * random;
		_currentRotation = new Vector3(
			UnityEngine.Random.Range(minRotationPerSecond.x, maxRotationPerSecond.x),
			UnityEngine.Random.Range(minRotationPerSecond.y, maxRotationPerSecond.y),
			UnityEngine.Random.Range(minRotationPerSecond.z, maxRotationPerSecond.z));
	}

	// Start is called before the first frame update
	void Start() {
		// The starting depth is cached before Rewind moves the object, so every respawn measures
		// depth from the placed position.
		_baseZ = transform.position.z;
		Rewind(true);
	}

	// Update is called once per frame
	void Update() {
		var transform = gameObject.transform;
		// Add rotation
		var deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 localEulerAngles = transform.localRotation.eulerAngles;
		localEulerAngles += _currentRotation * deltaTime;
		transform.localRotation = Quaternion.Euler(localEulerAngles);
		// Move Forward
		transform.position += transform.forward * (deltaTime * _currentVelocity);
		// Rewind
		if (transform.position.y >= rewindY) {
			Rewind(false);
		}
	}
}
