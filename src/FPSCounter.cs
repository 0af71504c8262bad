using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour
{
    public UILabel label;

    // How often the Counter should calculate the FPS
    public float frequency = 0.5f;

    // The current FPS
    public int FramesPerSec {
        get;
        protected set;
    }

    void Start() {
        StartCoroutine(FPS());
    }

    // Note - this coroutine is generally only suitable for testing/debugging situations,
    // as using deltaTime generally gives you a better representation of the current FPS.
    // More information: http://docs.unity3d.com/ScriptReference/Time-deltaTime.html
    IEnumerator FPS() {
        for(;;) {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            
            // This wait uses scaled time, so with time scale at zero the readout stops updating.
            yield return new WaitForSeconds(frequency);
            
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            // Frames are counted over real elapsed time, so 30 frames in 0.5 seconds gives 60.
            int frameCount = Time.frameCount - lastFrameCount;
            
            // Display it                                                              
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            label.text = FramesPerSec.ToString();
            
            // Above 40 shows green, above 25 yellow-green, and 25 or lower red.
            if(FramesPerSec > 40) {
                label.color = new Color(19f/255f, 1f, 0f);
            } else if(FramesPerSec > 25) {
                label.color = new Color(220f/255f, 1f, 0f);
            } else {
                label.color = Color.red;
            }
        }
    }
}
