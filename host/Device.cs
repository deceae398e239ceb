// The device's stand-in: steps the player loop at 30 frames per game second and turns taps, keys,
// scrolls and pauses into what Unity would deliver (UIButton clicks, Input, OnApplicationPause).
// The host program and the tests both drive the game through this class.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BitBenderGames;

public static class Device
{
    public const int FramesPerSecond = 30;
    public const float FrameTime = 1f / FramesPerSecond;

    public static bool isPaused = false;

    /// <summary>A fresh world with the host's builders, loading "Intro" like Unity's first scene.</summary>
    public static void Start()
    {
        PlayerLoop.ResetWorld();
        ObjectPoolManager.Release();
        isPaused = false;
        Scenes.Register();
        Application.LoadLevel("Intro");
        Frame();
    }

    public static void Frame()
    {
        PlayerLoop.Step(FrameTime);
    }

    /// <summary>Runs the frames of that much game time (stops early once the game asked to quit).</summary>
    public static void Step(float seconds)
    {
        int frames = (int)Math.Round(seconds * FramesPerSecond);
        for (int i = 0; i < frames && !Application.quitRequested; i++)
            Frame();
    }

    /// <summary>Runs frames until the condition holds or the time runs out; true when it held.</summary>
    public static bool StepUntil(Func<bool> condition, float maxSeconds)
    {
        int frames = (int)Math.Round(maxSeconds * FramesPerSecond);
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            if (condition()) return true;
            Frame();
        }
        return condition();
    }

    // ---------------------------------------------------------------- finding objects

    /// <summary>Every object of the scene (inactive ones too), depth first from the scene roots.</summary>
    public static IEnumerable<GameObject> AllObjects()
    {
        Stack<Transform> stack = new Stack<Transform>();
        for (int i = Scenes.Roots.Count - 1; i >= 0; i--)
            if (Scenes.Roots[i] != null) stack.Push(Scenes.Roots[i].transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    /// <summary>The object's step in a path: its name, or "Name#n" for the n-th (n > 1) of the
    /// siblings of that name, in their order under the parent.</summary>
    public static string StepName(Transform t)
    {
        int n = 0;
        for (int i = 0; t.parent != null && i < t.parent.childCount; i++)
        {
            Transform sibling = t.parent.GetChild(i);
            if (sibling.name == t.name) n++;
            if (sibling == t) break;
        }
        return n > 1 ? t.name + "#" + n : t.name;
    }

    public static string PathOf(GameObject go)
    {
        StringBuilder sb = new StringBuilder(StepName(go.transform));
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            sb.Insert(0, StepName(t) + "/");
        return sb.ToString();
    }

    /// <summary>The object at "a/b/c": a full path from a scene root, or the end of one ("b/c"),
    /// with "Name#n" for the n-th sibling of that name. Among several matches a full path wins,
    /// then an active object.</summary>
    public static GameObject FindByPath(string path)
    {
        string[] steps = path.Trim().Trim('/').Split('/');
        GameObject best = null;
        int bestScore = -1;
        foreach (GameObject go in AllObjects())
        {
            if (!steps[steps.Length - 1].StartsWith(go.name, StringComparison.Ordinal)) continue;
            Transform t = go.transform;
            bool match = true;
            for (int i = steps.Length - 1; i >= 0; i--)
            {
                if (t == null || StepName(t) != steps[i]) { match = false; break; }
                if (i > 0) t = t.parent;
            }
            if (!match) continue;
            int score = (t.parent == null ? 2 : 0) + (go.activeInHierarchy ? 1 : 0);
            if (score > bestScore)
            {
                best = go;
                bestScore = score;
            }
        }
        return best;
    }

    // ---------------------------------------------------------------- input

    /// <summary>Taps the object at path: see Tap(GameObject).</summary>
    public static bool Tap(string path)
    {
        GameObject go = FindByPath(path);
        if (go == null) throw new InvalidOperationException("no object at " + path);
        return Tap(go);
    }

    /// <summary>A UI button gets its click (then one frame runs); a world object with a collider is
    /// touched at its screen point (press and release in two frames, raycast by InGameManager).
    /// Returns false when a disabled button ignores the tap.</summary>
    public static bool Tap(GameObject go)
    {
        if (!go.activeInHierarchy) throw new InvalidOperationException(PathOf(go) + " is not on screen (inactive)");
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
        {
            bool enabled = button.isEnabled;
            button.OnClick();
            Frame();
            return enabled;
        }
        if (go.GetComponent<Collider>() != null)
        {
            TapWorld(go);
            return true;
        }
        throw new InvalidOperationException(PathOf(go) + " has neither a UIButton nor a collider");
    }

    /// <summary>The main camera's screen point of the object's collider centre.</summary>
    public static Vector3 ScreenPoint(GameObject go)
    {
        if (InGameManager._instance == null) throw new InvalidOperationException("no InGame scene");
        Camera camera = InGameManager._instance.mainCameraObj.GetComponent<Camera>();
        BoxCollider box = go.GetComponent<BoxCollider>();
        Vector3 point = go.transform.position + (box != null ? box.center : Vector3.zero);
        Vector3 viewport = camera.WorldToViewportPoint(point);
        return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
    }

    public static void TapWorld(GameObject go)
    {
        // Like a player, wait (up to a second) for a scrolling camera to come to rest first.
        Transform camera = InGameManager._instance.mainCameraObj.transform;
        for (int i = 0; i < FramesPerSecond; i++)
        {
            Vector3 before = camera.position;
            Frame();
            if (camera.position == before) break;
        }
        Vector3 screen = ScreenPoint(go);
        Input.SimulateMouseDown(screen);
        Frame();
        Input.SimulateMouseUp(screen);
        Frame();
    }

    public static void Key(KeyCode key)
    {
        Input.SimulateKeyDown(key);
        Frame();
    }

    /// <summary>A finger drag on the map: the main camera moves by dy (negative = down), kept
    /// within the touch camera's boundaries, at most one floor height a frame, so the game's floor
    /// window follows it floor by floor. The finger holds the camera through those frames and lifts
    /// at rest, so no glide (such as the follow-last-floor one, which the game starts again near
    /// the bottom) carries on after it.</summary>
    public static void Scroll(float dy)
    {
        if (InGameManager._instance == null) throw new InvalidOperationException("no InGame scene");
        GameObject camera = InGameManager._instance.mainCameraObj;
        MobileTouchCamera touchCamera = camera.GetComponent<MobileTouchCamera>();
        int frames = Math.Max(1, (int)Math.Ceiling(Math.Abs(dy) / InGameManager.FloorHeight));
        touchCamera.enabled = false;
        for (int i = 0; i < frames; i++)
        {
            camera.transform.position = camera.transform.position + new Vector3(0f, dy / frames, 0f);
            touchCamera.ResetCameraBoundaries();
            Frame();
        }
        touchCamera.enabled = true;
        touchCamera.cameraScrollVelocity = Vector3.zero;
    }

    /// <summary>The app goes to the background (true) or comes back (false).</summary>
    public static void Pause(bool pause)
    {
        isPaused = pause;
        if (InGameManager._instance != null)
            InGameManager._instance.SendMessage("OnApplicationPause", pause, SendMessageOptions.DontRequireReceiver);
    }

    public static void Quit()
    {
        if (InGameManager._instance != null)
            InGameManager._instance.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
    }

    // ---------------------------------------------------------------- reading the screen

    /// <summary>Path and text of every active UILabel.</summary>
    public static List<KeyValuePair<string, string>> ActiveLabels()
    {
        List<KeyValuePair<string, string>> labels = new List<KeyValuePair<string, string>>();
        foreach (GameObject go in AllObjects())
        {
            if (!go.activeInHierarchy) continue;
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled)
                labels.Add(new KeyValuePair<string, string>(PathOf(go), label.text));
        }
        return labels;
    }

    /// <summary>The HUD: state, floor, coin, dia and storage labels.</summary>
    public static string Hud()
    {
        InGameManager gm = InGameManager._instance;
        if (gm == null) return "intro";
        return string.Format("{0}  floor {1}{2} km  coin {3}  dia {4}  storage {5}{6}%",
            gm.sceneState, gm.currentUnderDistanceDotFrontLabel.text, gm.currentUnderDistanceDotRearLabel.text,
            gm.coinLabel.text, gm.diaLabel.text, gm.currentFrontStoragePerLabel.text, gm.currentRearStoragePerLabel.text);
    }

    // ---------------------------------------------------------------- playing on its own

    /// <summary>What a player does when the tutorial waits: taps the highlighted button, else the
    /// tutorial's next button, else drags the map down when asked to scroll. True when it acted.</summary>
    public static bool AdvanceTutorial()
    {
        InGameManager gm = InGameManager._instance;
        if (gm == null || gm.sceneState != SceneState.Play) return false;
        TutorialController tutorial = gm.tutorialController;
        if (!tutorial.gameObject.activeInHierarchy) return false;

        Transform highlights = tutorial.tutoralButton.transform;
        for (int i = 0; i < highlights.childCount; i++)
        {
            GameObject highlight = highlights.GetChild(i).gameObject;
            UIButton button = highlight.GetComponent<UIButton>();
            if (highlight.activeInHierarchy && button != null && button.isEnabled)
                return Tap(highlight);
        }
        if (tutorial.nextTutorialButton.gameObject.activeInHierarchy)
            return Tap(tutorial.nextTutorialButton.gameObject);
        if (tutorial.scroll_BG.activeInHierarchy)
        {
            Scroll(-FramesPerSecond * 0.5f);
            return true;
        }
        return false;
    }
}
