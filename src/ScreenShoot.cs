/*
 * Each time the S key is pressed, saves a screenshot rendered at scale times the screen resolution
 * to a PNG file named with the current time.
 */
using UnityEngine;

public class ScreenShoot : MonoBehaviour {

    public int scale = 5;

    // Update is called once per frame
    void Update ()
    {
		if(Input.GetKeyDown(KeyCode.S))
        {
            string filename = "Screenshot__" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
            ScreenCapture.CaptureScreenshot(filename, scale);
        }
	}
}
