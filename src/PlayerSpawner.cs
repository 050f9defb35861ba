/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using NetworkingShim;
using SimpleJSON;
using InControl;

public class PlayerSpawner : MonoBehaviour
{
}
