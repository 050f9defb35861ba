/*
 * Renders the surroundings from this camera into a cubemap render texture every frame and hands it
 * to the object's material as _Cube. A texture created here is flagged as owned so that OnDestroy
 * frees it.
 */
using UnityEngine;

public class CubeMapRenderer : MonoBehaviour {

	public RenderTexture rtex;
	public int cubemapSize = 128;
	private bool m_OwnTexture;

	// Use this for initialization
	void Start () {
		if(GetComponent<Camera>() == null){
			return;
		}
		if(rtex == null){
			rtex = new RenderTexture(cubemapSize,cubemapSize,16);
			rtex.hideFlags = HideFlags.HideAndDontSave;
			rtex.isCubemap = true;
			m_OwnTexture = true;
		}
		if(GetComponent<Renderer>() != null){
			GetComponent<Renderer>().material.SetTexture("_Cube",rtex);
		}
	}

	void LateUpdate () {
		if(GetComponent<Camera>() == null){
			return;
		}
		if(rtex == null){
			return;
		}
		
		GetComponent<Camera>().worldToCameraMatrix = Matrix4x4.TRS(transform.position,Quaternion.identity,Vector3.one);
		// Mask 0x3F sets six bits, one per cube face, so every face is redrawn each frame.
		GetComponent<Camera>().RenderToCubemap( rtex, 0x3F );
	}

	void OnDestroy(){
		if(m_OwnTexture){
			Destroy(rtex);
		}
		if(GetComponent<Camera>() != null && GetComponent<Renderer>() != null){
			// Reading .material in Start gave this object its own copy, so the copy is destroyed
			// here under the same camera-and-renderer condition.
			Destroy(GetComponent<Renderer>().material);
		}
	}
}
