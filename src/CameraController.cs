/*
 * Sets the camera each frame to 50 pixels per unit, divided by the largest whole multiple of a 400
 * by 220 size that fits the screen. Each rendered frame is passed through a material that gets
 * FadeInProgress as _Progress.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    public float FadeInProgress;
    public Material PostprocessMaterial;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Camera>().orthographicSize = Screen.height / 2.0f / 50; //pixels per uint = 50
        float factor = 1;
        // At 1920x1080, four times 400 by 220 fits but five times does not, so factor is 4 and the
        // size goes from 10.8 to 2.7.
        for (int x = 400, y = 220; x * (factor + 1) <= Screen.width && y * (factor + 1) <= Screen.height; factor++) { }
        gameObject.GetComponent<Camera>().orthographicSize /= factor;
    }
	
	// Update is called once per frame
	void Update ()
    {
        gameObject.GetComponent<Camera>().orthographicSize = Screen.height / 2.0f / 50; //pixels per uint = 50
        float factor = 1;
        for (int x = 400, y = 220; x * (factor + 1) <= Screen.width && y * (factor + 1) <= Screen.height; factor++) { }
        gameObject.GetComponent<Camera>().orthographicSize /= factor;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        PostprocessMaterial.SetFloat("_Progress", FadeInProgress);
        Graphics.Blit(source, destination, PostprocessMaterial);
    }
}
