/*
 * Shows a smoothed frame time and frame rate on the Text component of the same object, and colours
 * the text by frame-rate band.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour {

    float deltaTime = 0.0f;
    float fps;
    Text fpsdisplaytext;
    Color c;
    // orange color
    private Color _orange = new Color(1.0f, 0.64f, 0.0f);
    private void Update()
    {
        // This is an exponential moving average: each frame moves the estimate 10% toward the
        // latest unscaled frame time, so pausing through timeScale does not affect it. For
        // example, an estimate of 0.020 s followed by a 0.030 s frame becomes 0.021 s.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        DisplayTime();
    }

    void DisplayTime()
    {
        float msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        fpsdisplaytext.text = text;

        // The bands run from magenta below 5 fps through red, orange, yellow, green and cyan, up
        // to blue at 150 fps and above; 45 fps, for example, is yellow.
        if (fps < 5)
        {
            c = Color.magenta;
        }
        else if (fps < 15)
        {
            c = Color.red;
        }
        else if (fps < 30)
        {
            c = _orange;
        }
        else if (fps < 60)
        {
            c = Color.yellow;
        }
        else if (fps < 100)
        {
            c = Color.green;
        }
        else if (fps < 150)
        {
            c = Color.cyan;
        }
        else if (fps >= 150)
        {
            c = Color.blue;
        }

        fpsdisplaytext.color = c;
    }

    private void Awake()
    {
        // The Text must sit on this same GameObject, because Update writes to it every frame.
        fpsdisplaytext = GetComponent<Text>();
    }
}
