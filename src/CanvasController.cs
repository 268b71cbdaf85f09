using UnityEngine;

public class CanvasController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Uses the same whole-number scale as the camera so the UI lines up with the view.
        gameObject.GetComponent<Canvas>().scaleFactor = Screen.height / 2.0f / 50; //pixels per uint = 50
        float factor = 1;
        // For example, 1280 by 720 gives 3, so the scale factor becomes 7.2 / 3 = 2.4.
        for (int x = 400, y = 220; x * (factor + 1) <= Screen.width && y * (factor + 1) <= Screen.height; factor++) { }
        gameObject.GetComponent<Canvas>().scaleFactor /= factor;
    }
}
