using UnityEngine;

public class GUI_GameLobby : MonoBehaviour
{
}
