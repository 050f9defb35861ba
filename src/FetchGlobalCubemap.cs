/*
 * At Start, this points the _Cube texture of this renderer's materials at the render texture of
 * the CubeMapRenderer on the object tagged GlobalCubemap. It does nothing if either is missing.
 */
using UnityEngine;

public class FetchGlobalCubemap : MonoBehaviour {
  void Awake() {
  }

  // Start is called once before the first execution of Update after the MonoBehaviour is created
  void Start () {
    GameObject globalCubeObj = GameObject.FindGameObjectWithTag("GlobalCubemap");
    if (globalCubeObj == null) {
      return;
    }

    CubeMapRenderer cmr = globalCubeObj.GetComponent<CubeMapRenderer>();
    if (cmr == null) {
      return;
    }

    if (GetComponent<Renderer>() != null) {
      // sharedMaterials are the material assets themselves, so every renderer using them sees the
      // new cube map. Setting the texture only on a mismatch skips needless writes.
      Material[] mats = GetComponent<Renderer>().sharedMaterials;

      foreach (Material mat in mats) {
        if (mat.GetTexture("_Cube") != cmr.rtex) {
          mat.SetTexture("_Cube", cmr.rtex);
        } // endif cmr needs to be set.
      } // end for each mat we're using.
    } // endif we have a component we're expecting.
  } // end Start()

  // Update is called once per frame
  void Update () {

  }
  
  // Every frame after that.
  void LateUpdate() {
  } //end LateUpdate()
} //end component FetchGlobalCubemap
