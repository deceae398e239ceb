/*
 * Shows a draggable frames-per-second readout in an IMGUI window. Update adds one instantaneous
 * rate per frame. A coroutine started in Start averages those rates every frequency seconds,
 * formats the text, picks a color and resets the sums. OnGUI only draws the latest result.
 */
using System.Collections;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public Rect startRect = new Rect(10, 10, 75, 50);
    public bool updateColor = true;
    public bool allowDrag = true;
    public float frequency = 0.5F;
    public int nbDecimal = 1;

    Color color = Color.white;

    public string sFPS = string.Empty;
    private float accum = 0;

    private int frames = 0;
    public bool isRedFrame = false;

    GUIStyle style;

    void Start()
    {
        StartCoroutine(FPS());
    }

    void Update()
    {
        // timeScale / deltaTime is the frame rate scaled by the time scale; for example, 1 / 0.02
        // adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
    }

    IEnumerator FPS()
    {
        while (true)
        {
            float fps = accum / frames;

            // nbDecimal is clamped to 0..10, so a value of 1 gives the format "f1", as in 59.8.
            sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));

            // 30 or more picks green, above 10 and below 30 picks red, and 10 or less picks
            // yellow.
            color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);

            if (fps >= 30) { isRedFrame = true; }
            else { isRedFrame = false; }
            accum = 0;
            frames = 0;

            // WaitForSeconds counts scaled time, so the sampling window stretches as timeScale
            // shrinks.
            yield return new WaitForSeconds(frequency);
        }
    }

    void OnGUI()
    {
        // The style is built lazily here because GUI.skin can only be read inside OnGUI.
        if (style == null)
        {
            style = new GUIStyle(GUI.skin.label);
            style.normal.textColor = Color.white;
            style.fontSize = 28;
            style.alignment = TextAnchor.MiddleCenter;
        }
        GUI.color = updateColor ? color : Color.white;
        // GUI.Window returns the rectangle after any drag, so storing it keeps the window where
        // the user moved it.
        startRect = GUI.Window(0, startRect, DoMyWindow, "");
    }

    void DoMyWindow(int windowID)
    {
        GUI.Label(new Rect(0, 0, startRect.width, startRect.height), sFPS + " F", style);
        if (allowDrag) GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
    }
}
