/*
 * Declares Awake, Start, Update and LateUpdate with empty bodies.
 */
using UnityEngine;

public class ParticleSystemSpawner : MonoBehaviour
{
    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    void LateUpdate()
    {


    }



}
