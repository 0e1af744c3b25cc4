/*
 * Covers how a run ends. A death opens the revive panel, a free revive lifts the ball and places a
 * safe segment, and a second death, a missing or unwatched ad, or an expired countdown leads to
 * results. Also checks the results texts and buttons, saving progress on victory including on the
 * last level, endless segment choice by score, and the endless score across a revive. Die is
 * shared by most tests: it puts the ball over a danger piece at height 40 and waits until the
 * ball's body turns kinematic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Game over, revive, results, victory and endless mode.</summary>
public class EndTests
{
    static GameControll Level { get { return GameControll.Instance; } }

    /// <summary>Ends the run on a danger piece of a segment placed at height 40.</summary>
    static void Die()
    {
        // Pool index 1 is the segment kind with a child named danger.
        Transform danger = Game.Named(Game.Spawn(1, 40), "danger");
        Game.Over(danger);
        // A kinematic body marks the death; two more frames pass before the caller reads the
        // panels.
        Assert.True(Game.Until(() => Game.Ball.GetComponent<Rigidbody>().isKinematic, 30));
        Engine.Frames(2);
    }

    [Fact]
    public void AFreeReviveLiftsTheBallPlacesASafeSegmentAndASecondDeathGoesToResults()
    {
        Game.Play();
        Level.m_curTarget = 3;
        // End events already recorded are counted first, so the check after Die is relative:
        // exactly one new event must appear.
        int ends = AndroidJavaObject.Calls.Count(c => c.StartsWith("TJCustomEvent(zltq_end"));
        Die();
        Engine.Frames(10);
        Assert.Equal(ends + 1, AndroidJavaObject.Calls.Count(c => c.StartsWith("TJCustomEvent(zltq_end")));
        Assert.Equal((1f, 0f), (Game.Panel("RevivePanel").alpha, Game.Panel("SettlePanel").alpha));
        // With m_curTarget at 3 the panel must show 70% remaining.
        Assert.Equal("剩余：70%", Game.Text("leftText"));
        float died = Game.Ball.position.y;
        Assert.Equal("", Game.Run("click freeReviveBtn"));
        Engine.Frame();
        // One frame after the click the ball must already be 10.6 to 11 above where it died.
        Assert.InRange(Game.Ball.position.y, died + 10.6f, died + 11);
        Assert.False(Level.m_isGameOver);
        // The safe segment sits at 44, 4 above the death height of 40 that Die uses.
        Assert.Contains(Game.Children(Game.Cylinder(0)), c => c.name == "safe(Clone)" && c.position.y == 44);
        Assert.Equal(11, Level.m_targetCount);
        // A second death in the same run must skip the revive panel.
        Die();
        Assert.Equal((0f, 1f), (Game.Panel("RevivePanel").alpha, Game.Panel("SettlePanel").alpha));
    }

    [Fact]
    public void AfterADeathOnTheEdgeOfASwingingHookTheRevivedBallFallsStraightOntoTheSafeSegment()
    {
        Game.Play();
        // Pool index 3 is a segment whose snag has a child named danger.
        Transform hook = Game.Named(Game.Named(Game.Spawn(3, 40), "snag"), "danger");
        Game.Over(hook);
        // 14 degrees off, the ball meets the hook's edge, whose contact pushes it sideways.
        GameObject.Find("GameCylinder").transform.Rotate(new Vector3(0, 14, 0));
        Assert.True(Game.Until(() => Game.Ball.GetComponent<Rigidbody>().isKinematic, 30));
        Engine.Frames(2);
        Assert.Equal("", Game.Run("click freeReviveBtn"));
        Engine.Frames(90);
        // After 90 frames the ball must be back at x 0 and z -2 exactly, so the sideways push from
        // the hook's edge does not carry through the revive.
        Assert.Equal((0f, -2f), (Game.Ball.position.x, Game.Ball.position.z));
        // 44 is the safe segment's height; the range up to 52 allows for the ball still bouncing.
        Assert.InRange(Game.Ball.position.y, 44, 52);
    }

    [Fact]
    public void NoAdAnUnwatchedAdOrTheCountdownGoToResults()
    {
        // Three ways to miss a revive, each in a fresh run: ad not ready, ad not watched, and
        // letting the countdown run out.
        foreach (string way in new[] { "not ready", "not watched", "countdown" })
        {
            Game.Play();
            AndroidJavaObject.AdReady = way != "not ready";
            AndroidJavaObject.AdWatched = way != "not watched";
            Die();
            // The button is pressed only when the ad will report unwatched.
            if (way == "not watched") Game.Run("click freeReviveBtn");
            if (way == "countdown")
            {
                // After 540 frames the panel is still open with the timer at 1; 120 more take it
                // past zero to -1, which sends the run to results.
                Engine.Frames(60 * 9);
                Assert.Equal((1f, "1"), (Game.Panel("RevivePanel").alpha, Game.Text("timer")));
                Engine.Frames(60 * 2);
                Assert.Equal("-1", Game.Text("timer"));
            }
            Engine.Frame();
            Assert.Equal((0f, 1f), (Game.Panel("RevivePanel").alpha, Game.Panel("SettlePanel").alpha));
            // The -1 default tells apart a stored 0 from an unset key: CurSorce must be written as
            // 0 when no revive happens.
            Assert.Equal(0, PlayerPrefs.GetInt("CurSorce", -1));
        }
    }

    [Fact]
    public void ResultsCapThePercentAt99AndGoAgainOrHome()
    {
        // Runs once per results button, with the scene each must load.
        foreach (var (button, scene) in new[] { ("againBtn", "MainScene"), ("homeBtn", "StartScene") })
        {
            Game.Play();
            AndroidJavaObject.AdReady = false;
            // With no ad ready Die goes straight to results; m_curTarget equal to m_targetCount
            // would be 100%, but the text must cap at 99%.
            Level.m_curTarget = Level.m_targetCount;
            Die();
            Assert.Equal(("第1关", "完成：99%"), (Game.Text("curLevelTxt"), Game.Text("degreeTxt")));
            // ReviveCount is set to 1 first so the again button can be seen resetting it to 0; the
            // home button is not checked for this.
            PlayerPrefs.SetInt("ReviveCount", 1);
            Game.Run("click " + button);
            Assert.Equal(scene, Game.Scene);
            if (scene == "MainScene") Assert.Equal(0, PlayerPrefs.GetInt("ReviveCount", -1));
        }
    }

    [Fact]
    public void PassingTheVictorySegmentSavesTheNextLevelFreezesTheBallAndNextStartsIt()
    {
        Game.Play();
        // Pool index 5 holds the victory segment; the ball is placed over its trigger so it passes
        // it.
        Game.Over(Game.Spawn(5, 40).GetComponentInChildren<CliderListener>().transform);
        Assert.True(Game.Until(() => Level.m_isVictory, 30));
        Engine.Frame();
        // Winning level 1 must store GameLevel 2 before the next button is pressed.
        Assert.Equal(2, PlayerPrefs.GetInt("GameLevel", 1));
        Assert.Equal(1f, Game.Panel("VictoryPanel").alpha);
        Assert.True(Game.Ball.GetComponent<Rigidbody>().isKinematic);
        Game.Run("click nextBtn");
        Assert.Equal(("MainScene", "2"), (Game.Scene, Level.m_curLevel.text));
    }

    [Fact]
    public void WinningTheLastLevelKeepsItAndTheNextMainSceneLoads()
    {
        // With GameLevel 5 the stored level must stay 5 after winning, and the next button reloads
        // level 5 without an engine error.
        Game.Play("StartBtnLevel", ("GameLevel", 5));
        Game.Over(Game.Spawn(5, 40).GetComponentInChildren<CliderListener>().transform);
        Assert.True(Game.Until(() => Level.m_isVictory, 30));
        Assert.Equal(5, PlayerPrefs.GetInt("GameLevel", 1));
        Game.Run("click nextBtn");
        Assert.Equal(("MainScene", "5"), (Game.Scene, Level.m_curLevel.text));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EndlessSegmentsAreDrawnByScoreBracketPast1500Too()
    {
        Game.Play("StartBtnEndless");
        string[] first = Game.Children(Game.Cylinder(0)).Select(c => c.name).ToArray();
        // At score 0 the first cylinder must hold no doubleSnag segment.
        Assert.DoesNotContain("doubleSnag(Clone)", first);
        // At score 200 the second cylinder is rebuilt twenty times; the last seven children of
        // each build, read in reverse, sample what was drawn, and a star must appear at least
        // once.
        EndlessGameCtrl.Instance.m_score = 200;
        var drawn = new List<string>();
        for (int i = 0; i < 20; i++)
        {
            EndlessGameCtrl.Instance.CreateItemsToCylinder("Cylinder1");
            drawn.AddRange(Game.Children(Game.Cylinder(1)).Select(c => c.name).Reverse().Take(7));
        }
        Assert.Contains("star(Clone)", drawn);
        // At 1600, past 1500, putting the ball at 14 passes the move sign and rebuilds cylinder 1,
        // which must hold seven segments and none plain.
        EndlessGameCtrl.Instance.m_score = 1600;
        Game.Ball.position = new Vector3(0, 14, -2);
        Engine.Frames(2);
        string[] built = Game.Children(Game.Cylinder(1)).Select(c => c.name).Where(n => n.EndsWith("(Clone)") && n != "moveSign(Clone)").ToArray();
        Assert.Equal(7, built.Length);
        Assert.DoesNotContain("plain(Clone)", built);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnEndlessReviveKeepsTheScoreAndResultsShowBestAndCurrent()
    {
        // Best 50 and current 37 must show on the revive panel, and the end event carries the
        // score 37.
        Game.Play("StartBtnEndless", ("HightestScore", 50));
        EndlessGameCtrl.Instance.m_score = 37;
        Die();
        Engine.Frames(10);
        Assert.Single(AndroidJavaObject.Calls, c => c == "TJCustomEvent(zltq_end, 37)");
        Assert.Equal(("50", "37"), (Game.Text("higText"), Game.Text("curText")));
        Game.Run("click freeReviveBtn");
        Engine.Frame();
        // Reviving keeps 37 both stored in CurSorce and live.
        Assert.Equal((37, 37), (PlayerPrefs.GetInt("CurSorce", 0), EndlessGameCtrl.Instance.m_score));
        EndlessGameCtrl.Instance.m_score = 60;
        Die();
        Assert.Equal(1f, Game.Panel("SettlePanel").alpha);
        // Texts are looked up under SettlePanel only, because Game.Text finds by name and higText
        // and curText were read earlier while the revive panel was up.
        var texts = Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.transform.parent.name == "SettlePanel").ToDictionary(t => t.name, t => t.text);
        // 60 beats the stored best of 50, so both texts show 60.
        Assert.Equal(("60", "60"), (texts["higText"], texts["curText"]));
        Game.Run("click againBtn");
        Assert.Equal("EndlessScene", Game.Scene);
    }
}
