/*
 * Renders a 256x256 portrait of each listed person, seated in turn on the chair, using this
 * object's camera. Each portrait is written as a PNG named after the object into a screenshots
 * folder under the data path. Each person is parented to the chair only for its own render and
 * then detached.
 */
using UnityEngine;

public class FaceScreenShot : MonoBehaviour {
	Camera cam;
	public GameObject[] people;
	public GameObject chair;
	
	void Start () {
		cam = GetComponent<Camera>();
		
		
		foreach(GameObject g in people) {
			g.transform.parent = chair.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localRotation = Quaternion.identity;
			
			RenderTexture rt = new RenderTexture(256, 256, 24);
			cam.targetTexture = rt;

			// ARGB32 keeps an alpha channel, which the transparency pass below needs.
			Texture2D screenShot = new Texture2D(256, 256, TextureFormat.ARGB32, false);
			
			GetComponent<Camera>().Render();
			RenderTexture.active = rt;
			screenShot.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);
			
			for(int y = 0; y < 256; y++) {
				for(int x = 0; x < 256; x++) {
					// Only pixels that read as exact white become fully transparent, turning a
					// white backdrop into alpha; near-white edge pixels are kept.
					if(screenShot.GetPixel(x, y) == Color.white)
						screenShot.SetPixel(x, y, new Color(0f, 0f, 0f, 0f));
				}
			}
			
			GetComponent<Camera>().targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);
			
			byte[] bytes = screenShot.EncodeToPNG();
			Destroy(screenShot);
			string filename = Application.dataPath + "/screenshots/" + g.name + "_face.png";
			System.IO.File.WriteAllBytes(filename, bytes);
			Debug.Log(string.Format("Took screenshot to: {0}", filename));
			
			g.transform.parent = null;
			g.transform.localPosition = Vector3.zero;
			g.transform.localRotation = Quaternion.identity;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
