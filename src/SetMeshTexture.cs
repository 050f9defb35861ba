/*
 * On Start, gives this renderer's material the player texture that the manager holds for this
 * object's PlayerIndexer index.
 */
using UnityEngine;

public class SetMeshTexture : MonoBehaviour
{
    void Start()
    {
        PlayerManager_Marbles pmgr = GameObject.FindObjectOfType<PlayerManager_Marbles>();

        int index = GetComponent<PlayerIndexer>().m_Index;
        GetComponent<Renderer>().material.SetTexture("_MainTex", pmgr.m_PlayerTextures[index]);
    }
}
