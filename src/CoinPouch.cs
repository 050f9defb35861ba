// Simple Coin pouch nearly counts our coins held.
// We don't want to get so elaborate as to require a whole
// framework robot for coins, so we'll just add a number to
// the PlayerController.

using UnityEngine;

public class CoinPouch : MonoBehaviour {
  public float m_EjectVelocityMin = 10.0f;
  public float m_EjectVelocityMax = 100.0f;
  public float m_EjectPercentage = 10.0f;

  public GameObject m_CoinPrefab;
  public float m_ConeWidth = 45.0f;
  public float m_OffsetLength = 10.0f;
  public float m_MinForce = 50.0f;
  public float m_MaxForce = 75.0f;

  public bool m_CoinPenalty;
  public AudioClip m_CoinPenaltySound;

  void OnCollisionEnter(Collision c) {
    if (!m_CoinPenalty && (PlayerController.Fetch(c.gameObject) == null)) {
      // Only respond to penalties if there is a playercontroller on the object.
      return;
    }

    // Coins are taken from the player owning this pouch, not from whatever was hit.
    PlayerController pc = PlayerController.Fetch(gameObject);
    if (pc == null) {
      return;
    }

    float relVelocity = c.relativeVelocity.magnitude;

    // An impact slower than m_EjectVelocityMin ejects nothing, even with a penalty pending, and it
    // leaves the flag set.
    if (relVelocity < m_EjectVelocityMin) {
      return;
    }
    // InverseLerp clamps to 0..1. For example, min 10, max 100 and an impact of 55 give 0.5, so at
    // 10 percent the ratio is 0.05 and 40 coins lose Floor(2.0) = 2.
    float ejV = Mathf.InverseLerp(m_EjectVelocityMin, m_EjectVelocityMax, relVelocity);
    float ejectRatio = 0.01f * m_EjectPercentage * ejV;

    int numToEject = 0;
    if (m_CoinPenalty) {
      // A penalty ignores impact speed and takes a tenth of the coins, truncated, so 40 coins lose
      // 4 and 9 coins lose none.
      numToEject = (int)(pc.m_Coins * 0.1f);
    } else {
      numToEject = (int)Mathf.Floor(ejectRatio * pc.m_Coins);
    }
    pc.m_Coins -= numToEject;

    // Spawn some coins.
    for (int i = 0; i < numToEject; i++) {
      GameObject coinObj = Instantiate(m_CoinPrefab);

      // Pitch -90 turns forward to straight up, so each coin flies in a cone around up that opens
      // m_ConeWidth degrees, at a random heading.
      float xAng = -90.0f + Random.Range(0.0f, m_ConeWidth);
      float yAng = Random.Range(0.0f, 360.0f);

      float force = Random.Range(m_MinForce, m_MaxForce);

      Quaternion rot = Quaternion.Euler(xAng, yAng, 0.0f);
      Vector3 impulseNorm = rot * Vector3.forward;

      // The coin starts m_OffsetLength along its launch direction from the pouch and gets a single
      // impulse between m_MinForce and m_MaxForce.
      Vector3 offVec = (impulseNorm * m_OffsetLength);
      Vector3 impulseVec = impulseNorm * force;

      coinObj.transform.position = transform.position + offVec;
      coinObj.GetComponent<Rigidbody>().useGravity = true;
      coinObj.GetComponent<Rigidbody>().AddForce(impulseVec, ForceMode.Impulse);

      coinObj.GetComponent<Oscillate>().enabled = false;
      coinObj.GetComponent<Rotator>().enabled = false;
    } // end for num coins to eject

    // The sound plays even when no coin was ejected, and clearing the flag limits a penalty to one
    // qualifying hit.
    GetComponent<AudioSource>().PlayOneShot(m_CoinPenaltySound);
    m_CoinPenalty = false;
  } //end OnCollisionEnter
} //end CoinPouch
