/*
 * Builds a result image over several frames. The game camera is rendered into a 1024 square
 * texture that becomes the UI background. The chosen car model is then spawned under the holder,
 * and the score and best labels are filled. Finally the capture camera is rendered and that
 * texture is handed to the callback. Capture is the entry point because it sizes the capture
 * camera before the coroutine starts.
 */
using UnityEngine;
using System.Collections;

public class CaptureMan : MonoBehaviour {
	public Camera captureCamera;
	public GameObject carPosition;
	
	public UILabel scoreLabel;
	public UILabel bestLabel;
	public UITexture backgroundTexture;
	
	public float scale = 1f;
	
	public void Capture(CarData carData, int score, System.Action<Texture2D> callback) {
		// The aspect ratio is multiplied by 9/16, so a 1920x1080 screen (ratio 1.777) gives an
		// orthographic size of 1.0.
		captureCamera.orthographicSize = (float)Screen.width / (float)Screen.height * 0.5625f;
		StartCoroutine(ICapture(carData, score, callback));
	}
	
	IEnumerator ICapture(CarData carData, int score, System.Action<Texture2D> callback) {
		yield return new WaitForSeconds(0.2f);
		
		// 꾸밈차량이 로딩되는데에는 몇초가 필요하다.
		NGUITools.DestroyChildren(carPosition.transform);
		
		yield return new WaitForEndOfFrame();
		
		// The model is loaded by name from the Resources PlayerCar folder and reset to the
		// holder's local origin, so the capture camera frames it the same way every time.
		GameObject car = Instantiate(Resources.Load("Prefab/PlayerCar/" + carData.modelName)) as GameObject;
		car.transform.parent = carPosition.transform;
		car.transform.localPosition = Vector3.zero;
		car.transform.localRotation = Quaternion.identity;
		car.transform.localScale = Vector3.one;
		
		scoreLabel.text = score+"";
		bestLabel.text = "BEST " + MyPlayerPrefs.GetInt("BestScore", 0);
		
		yield return new WaitForEndOfFrame();
		
		int resWidth = (int)(Screen.width * scale);
		int resHeight = (int)(Screen.height * scale);

		resWidth = 1024;
		resHeight = 1024;

		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
		PlayManager.Instance.targetCamera.myCamera.targetTexture = rt;
		 
		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		PlayManager.Instance.targetCamera.myCamera.Render();
		// ReadPixels reads from RenderTexture.active, so the target is made active after Render
		// and before the read. Both are cleared afterwards so later frames draw to the screen
		// again.
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		PlayManager.Instance.targetCamera.myCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		screenShot.Apply();
		
		
		// The last capture's background is freed before it is replaced.
		Destroy(backgroundTexture.mainTexture);
		backgroundTexture.mainTexture = screenShot;
		
		yield return new WaitForEndOfFrame();
		
		// 자동차 스크린샷
		rt = new RenderTexture(resWidth, resHeight, 24);
		captureCamera.targetTexture = rt;
		 
		screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		captureCamera.Render();
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		captureCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		screenShot.Apply();
		
		yield return new WaitForEndOfFrame();
		
		// The callback receives the car-camera texture, and this class does not destroy it.
		callback(screenShot);
	}

}
