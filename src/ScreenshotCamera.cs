/*
 * When enabled, waits briefly, renders SSCamera off-screen into a new texture and puts it on
 * SSMaterial. It then disables this object and sends the texture to the main camera's
 * ScreenshotReady handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour
{
    public Camera SSCamera;
    public Texture2D ScreenshotImage;
    public Material SSMaterial;
   

  

	void OnEnable () 
    {
        StartCoroutine("TakeScreenshot");
	
	}
    IEnumerator TakeScreenshot()
    {
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForEndOfFrame();
        // Releases the texture from the previous capture, since each run allocates a new one.
        Destroy(ScreenshotImage);
        ScreenshotImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        SSCamera.targetTexture = rt;
        RenderTexture.active = rt;

        SSCamera.Render();
        // Reads from the active render texture set above.
        ScreenshotImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ScreenshotImage.Apply(false);
        SSMaterial.mainTexture = ScreenshotImage;

        RenderTexture.active = null;
        SSCamera.targetTexture = null;
        Destroy(rt);

        this.gameObject.SetActive(false);

        Camera.main.SendMessage("ScreenshotReady", ScreenshotImage);
       

    }
   


}
