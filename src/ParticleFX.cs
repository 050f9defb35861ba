/*
 * After m_Delay of shared game time has passed since Start, spawns m_ParticleCount copies of the
 * prefab at this object and sends each flying with a random velocity and spin. Clearing run makes
 * Update fire the burst only once.
 */
using UnityEngine;

public class ParticleFX : MonoBehaviour
{
    public GameObject m_ParticlePrefab;
    public int m_ParticleCount;
    public float m_ParticleSpeed = 2f;

    public float m_Delay;

    float m_StartTime;

    bool run = true;

    void Start()
    {
        m_StartTime = Game_Marbles.time;
    }

    void Update()
    {
        if (!run)
        {
            return;
        }

        // The comparison is strictly greater, so even a zero delay waits until game time has moved
        // past the start.
        if ((Game_Marbles.time - m_StartTime) > m_Delay)
        {
            Explosion();
            run = false;
        }
    }

    public void Explosion()
    {
        for (int i = 0; i < m_ParticleCount; i++)
        {
            GameObject newObj = Instantiate(m_ParticlePrefab);

            // Putting it under it's parent and zeroing, to match when we put the audio on the NetworkedCameraMaster
            newObj.transform.parent = transform;
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localRotation = Quaternion.identity;

            // Toggle the flyaway script
            FlyAway flyAway = newObj.GetComponent<FlyAway>();
            // The prefab must carry FlyAway; otherwise flyAway is null here.
            flyAway.enabled = true;
            // Each particle moves upward (Y 1 to 2) and forward (Z 0.5 to 2.5) before the vector
            // is scaled by m_ParticleSpeed.
            flyAway.m_vVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(1f, 2f), Random.Range(0.5f, 2.5f)) * m_ParticleSpeed;
            flyAway.m_vRotation = new Vector3(Random.Range(-80f, 80f), Random.Range(-80f, 80f), Random.Range(-80f, 80f));

            //Needed in case the object is not placed under the dynamic moving part
            Destroy(newObj, 10f);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(this.transform.position, 1f);
    }
}
