/*
 * Declares an empty MonoBehaviour with no members or behaviour.
 */
using UnityEngine;

public class Tools : MonoBehaviour
{
}
