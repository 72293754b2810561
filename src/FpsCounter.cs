using UnityEngine;

/// <summary>
/// Shows the average frame rate over each interval, updated every updateInterval seconds.
/// </summary>
public class FpsCounter : MonoBehaviour
{

    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    public float readFPS = 0;

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Scaling by timeScale gives the rate in game time; a paused frame (timeScale 0, so no
        // delta time) adds nothing.
        accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
        ++frames;

        // Interval ended - store the average and start new interval
        if (timeleft <= 0.0)
        {
            // Mean of the per-frame rates: at 0.5 seconds and 60 frames, each adding about 60, the
            // reading is 60.
            readFPS = (accum / frames);
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
