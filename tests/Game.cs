using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine is global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the start program joins it: its scenes, its commands, its frames.</summary>
static class Game
{
    public static List<string> BootCalls;
    public static float StartSceneAt;

    /// <summary>Boots once from the boot scene, as the program does, and keeps what the boot did.</summary>
    static void Boot()
    {
        if (BootCalls != null) return;
        Application.platform = RuntimePlatform.Android;
        Scenes.Register();
        Engine.LoadFirstScene(Scenes.Boot);
        Until(() => Scene == "StartScene", 120);
        StartSceneAt = Time.time;
        BootCalls = AndroidJavaObject.Calls.ToList();
    }

    /// <summary>The start screen, on Android, with only the given PlayerPrefs.</summary>
    public static void Home(params (string key, int value)[] prefs)
    {
        Boot();
        Time.timeScale = 1;
        Application.platform = RuntimePlatform.Android;
        AndroidJavaObject.AdReady = AndroidJavaObject.AdWatched = true;
        Engine.QuitRequested = false;
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        UnityEngine.Random.InitState(7);
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
        Engine.Errors.Clear();
        AndroidJavaObject.Calls.Clear();
    }

    /// <summary>Presses a start button; the scene loads and starts in that frame.</summary>
    public static void Play(string button = "StartBtnLevel", params (string key, int value)[] prefs)
    {
        Home(prefs);
        Assert.Equal("", Run("click " + button));
    }

    public static string Run(string command) { return Program.Run(command); }
    public static string Scene { get { return SceneManager.GetActiveScene().name; } }
    public static Transform Ball { get { return GameObject.Find("Egg").transform; } }
    public static Transform Cylinder(int i) { return GameObject.FindGameObjectWithTag("Cylinder" + i).transform; }
    public static CanvasGroup Panel(string name) { return GameObject.Find(name).GetComponent<CanvasGroup>(); }
    public static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    public static bool Until(Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames && !condition(); i++) Engine.Frame();
        return condition();
    }

    public static float Yaw(Vector3 v) { return MathF.Atan2(v.x, v.z) * 180 / MathF.PI; }

    /// <summary>Turns the tower so that the target stands under the ball.</summary>
    public static void Turn(Transform target)
    {
        GameObject.Find("GameCylinder").transform.Rotate(new Vector3(0, Yaw(Ball.position) - Yaw(target.position), 0));
    }

    /// <summary>Turns the target under the ball and puts the ball just above it.</summary>
    public static void Over(Transform target)
    {
        Turn(target);
        Ball.position = new Vector3(0, target.position.y + 0.8f, -2);
    }

    /// <summary>The trigger in the gap of the next segment below the ball.</summary>
    public static Transform NextGap()
    {
        return UnityEngine.Object.FindObjectsOfType<CliderListener>().Where(l => l.transform.position.y < Ball.position.y)
            .OrderByDescending(l => l.transform.position.y).First().transform;
    }

    /// <summary>A segment of the controller's pool, unturned, placed in Cylinder0 at height y.</summary>
    public static Transform Spawn(int poolIndex, float y)
    {
        GameObject[] pool = Scene == "MainScene" ? GameControll.Instance.m_prefabsPool : EndlessGameCtrl.Instance.m_prefabsPool;
        GameObject segment = UnityEngine.Object.Instantiate(pool[poolIndex], new Vector3(0, y, 0), Quaternion.Euler(-90, 0, 0));
        segment.transform.SetParent(Cylinder(0));
        return segment.transform;
    }

    public static Transform[] Children(Transform t) { return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray(); }

    public static Transform Named(Transform t, string name) { return Children(t).First(c => c.name == name); }
}
