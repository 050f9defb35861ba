// Component that quits the application.

using UnityEngine;

public class EndGame : MonoBehaviour {
  // Quit when back button is pressed.
  void Update() {
    // On Android the back button reports as Escape, and in the editor Quit is ignored.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
    }
  }
}
