/*
 * Shows a smoothed frame time and frame rate in the attached Text, refreshing it every interval
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsDisplay : MonoBehaviour
{
    private Text text;

    public float interval;

    private float timer;

    float deltaTime = 0.0f;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        // Exponential average: each frame moves the estimate a tenth of the way toward the latest
        // frame time, so single spikes barely show.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;


            // Example: an average of 0.02 s prints "20.0 ms (50 fps)".
            text.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            timer = 0;
        }
    }
}
