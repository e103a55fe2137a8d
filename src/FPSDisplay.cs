/*
 * Shows a frame rate on a UI Text: one coroutine, started in Start, loops forever, counts frames
 * over each wait of frequency seconds and writes the rounded rate to FPStext.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    int FramesPerSec;
    string fps;
    public Text FPStext;
    float frequency = 1.0f;

    void Start()
    {
        StartCoroutine(FPS());
    }

    IEnumerator FPS()
    {
        for (; ; )
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Real elapsed time is measured again after the wait because the wait can run long.
            // For example, 61 frames over 1.02 s gives 59.8, which is shown as 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            fps = string.Format("FPS: {0}", Mathf.RoundToInt(frameCount / timeSpan));
            FPStext.text = fps;
        }
    }
}
