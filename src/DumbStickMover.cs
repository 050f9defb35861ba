/*
 * Held numpad keys nudge the local position by step along each axis, and presses of 7 and 1 grow
 * or shrink a uniform scale. Plus and minus change step tenfold, and 5 writes the transform and
 * step to a text file.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class DumbStickMover : MonoBehaviour {
  public float scale = 10.0f;
  public float step = 1.0f;

  void Start() {
    // Scale starts from the X scale and is written to all three axes every frame, so any
    // non-uniform scale is lost on the first Update.
    scale = transform.localScale.x;
  }

  void Update() {
    if (Input.GetKey(KeyCode.Keypad9)) {
      transform.localPosition += Vector3.forward * step;
    }
    if (Input.GetKey(KeyCode.Keypad3)) {
      transform.localPosition -= Vector3.forward * step;
    }

    if (Input.GetKey(KeyCode.Keypad6)) {
      transform.localPosition += Vector3.right * step;
    }
    if (Input.GetKey(KeyCode.Keypad4)) {
      transform.localPosition -= Vector3.right * step;
    }

    if (Input.GetKey(KeyCode.Keypad8)) {
      transform.localPosition += Vector3.up * step;
    }
    if (Input.GetKey(KeyCode.Keypad2)) {
      transform.localPosition -= Vector3.up * step;
    }

    if (Input.GetKeyDown(KeyCode.Keypad7)) {
      scale += step;
    }
    if (Input.GetKeyDown(KeyCode.Keypad1)) {
      scale -= step;
    }

    if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
      // Dividing by 0.1 multiplies by ten: step 1 becomes 10 on plus, then 1 again on minus.
      step /= 0.1f;
    }
    if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
      step *= 0.1f;
    }

    if (Input.GetKeyDown(KeyCode.Keypad5)) {
      Save();
    }

    transform.localScale = Vector3.one * scale;
  }

  void Save() {
    string finalContent = "";
    finalContent += "t: " + transform.localPosition.ToString("F8") + "\n";
    finalContent += "r: " + transform.localRotation.eulerAngles.ToString("F8") + "\n";
    finalContent += "s: " + transform.localScale.ToString("F8") + "\n";
    finalContent += "step: " + step.ToString("F8") + "\n";

    // File.Create overwrites foo.txt in the working directory, and GetBytes emits no byte-order
    // mark even though the encoding is built with one.
    using (FileStream fs = File.Create("foo.txt")) {
      UTF8Encoding encoding = new UTF8Encoding(true);

      // Add content text to the file.
      byte[] encodedText = encoding.GetBytes(finalContent);
      fs.Write(encodedText, 0, encodedText.Length);
    } // end using file stream
  }
} //end class dumbstickmover
