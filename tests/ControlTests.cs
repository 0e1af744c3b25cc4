/*
 * Checks audio muting and one-shot routing, the Android bridge's recorded calls and ad callback,
 * pausing and resuming through SetGameStatue, and the endless controller's random quarter turns
 * and stored best score. Each test starts with Game.Play, which clears PlayerPrefs and the
 * recorded Java calls, so every assertion reads only what that test's own steps produced.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>Audio, the Android bridge, pause and resume, and the controllers' helpers.</summary>
public class ControlTests
{
    [Fact]
    public void AOneShotPlaysOnTheMainSourceOrTheAssistWhileItPlaysAndAudioVolume0Mutes()
    {
        // With AudioVolume 0 only the first source is muted; the second stays audible, which is
        // the one the overlapping one-shot below lands on.
        Game.Play("StartBtnLevel", ("AudioVolume", 0));
        AudioSource[] sources = GameObject.Find("AudioManger").GetComponents<AudioSource>();
        Assert.True(sources[0].mute);
        Assert.False(sources[1].mute);
        Engine.Frames(40);
        // The first one-shot takes the main source; it is still playing when the second arrives,
        // so "pass" goes to the other source and both clips play at once.
        AudioManger.Instance.OncePlay("finsh");
        AudioManger.Instance.OncePlay("pass");
        Assert.Equal(("finsh", "pass"), (sources[0].clip.name, sources[1].clip.name));
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);
        // A fresh start with AudioVolume 1 must leave the main source unmuted.
        Game.Play("StartBtnLevel", ("AudioVolume", 1));
        Assert.False(GameObject.Find("AudioManger").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void TheBridgeForwardsEveryCallToTheActivityAndParsesItsCallbacks()
    {
        Game.Play();
        UnityCallJava bridge = UnityCallJava.Instance;
        // Each bridge method is expected to pass straight through to the activity object, which
        // records a call string with its arguments.
        bridge.openRank();
        bridge.orderPay(3, 6, "gems");
        bridge.TJCustomEvent("zltq_tap_home");
        Assert.Equal(0, bridge.getGiftCtrlFlagUse(2));
        Assert.False(bridge.isMoreGameBtn());
        // Only the last five recorded calls are compared, so anything the scene's start recorded
        // earlier is ignored.
        Assert.Equal(new[] { "openRank()", "orderPay(3, 6, gems)", "TJCustomEvent(zltq_tap_home)", "getGiftCtrlFlagUse(2)", "isMoreGameBtn()" },
            AndroidJavaObject.Calls.Skip(AndroidJavaObject.Calls.Count - 5));
        GameControll.Instance.m_isGameOver = true;
        // The callback is one string with a '#' separator; with the run already over, this one
        // must bring up SettlePanel at full alpha.
        bridge.JavaAdCallBack("0#level_fail_mfzs");
        Assert.Equal(1f, Game.Panel("SettlePanel").alpha);
    }

    [Fact]
    public void PausingStopsTheBallTheTweensAndTheCountdownAndResumingRestartsThem()
    {
        Game.Play();
        // Status 0 pauses: the ball's height must not change over 30 frames, and status 1 lets it
        // fall again.
        GameControll.Instance.SetGameStatue(0);
        float y = Game.Ball.position.y;
        Engine.Frames(30);
        Assert.Equal(y, Game.Ball.position.y);
        GameControll.Instance.SetGameStatue(1);
        Engine.Frames(30);
        Assert.NotEqual(y, Game.Ball.position.y);

        Game.Ball.position = new Vector3(0, 41, -2);
        // Putting the ball on a danger piece ends the run and opens the revive panel, whose
        // countdown and heart animation the second half pauses.
        Game.Turn(Game.Named(Game.Spawn(1, 40), "danger"));
        Assert.True(Game.Until(() => Game.Panel("RevivePanel").alpha == 1, 30));
        Engine.Frames(20);
        Transform heart = GameObject.Find("heart").transform;
        GameControll.Instance.SetGameStatue(0);
        (string, float) paused = (Game.Text("timer"), heart.localScale.x);
        // Timer text and heart scale are compared as one tuple, so neither the countdown nor the
        // tween may move while paused.
        Engine.Frames(120);
        Assert.Equal(paused, (Game.Text("timer"), heart.localScale.x));
        GameControll.Instance.SetGameStatue(1);
        Engine.Frames(65);
        Assert.NotEqual(paused, (Game.Text("timer"), heart.localScale.x));
    }

    [Fact]
    public void RandomQuarterTurnsAndTheStoredBest()
    {
        Game.Play("StartBtnEndless", ("HightestScore", 12));
        Assert.Equal(12, EndlessGameCtrl.Instance.GetHightestScore());
        GameObject[] items = Enumerable.Range(0, 8).Select(i => new GameObject("item")).ToArray();
        EndlessGameCtrl.Instance.RotateItemRandom(items);
        foreach (GameObject item in items)
        {
            // Adding 360 before rounding keeps negative yaws positive, so a quarter turn of -90
            // becomes 270 and 270 % 90 is 0.
            int yaw = (int)System.Math.Round(Game.Yaw(item.transform.rotation * Vector3.forward) + 360);
            Assert.Equal(0, yaw % 90);
        }
        // At least two distinct yaws among eight items show the turns are not all the same, even
        // with the seed Home fixes at 7.
        Assert.True(items.Select(i => Game.Yaw(i.transform.rotation * Vector3.forward)).Distinct().Count() > 1);
    }
}
