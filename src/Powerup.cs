/*
 * Defines a component whose Awake, Start, Update and LateUpdate are all empty.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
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

    private void LateUpdate()
    {

    }
}
