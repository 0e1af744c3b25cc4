/*
 * Checks the loaded data tables, how the XML parser reports errors, the boot sequence, and the
 * start screen's buttons, Escape key and settings panel. Each test drives the game through
 * Game.Home, Game.Run with a "click" or "key" command, or Game.Play with a start button. Results
 * are read back from Game, Engine, PlayerPrefs, GameData.Instance and the recorded Android calls.
 */
using System.Linq;
using Mono.Xml;
using UnityEngine;
using Xunit;

/// <summary>The data tables, the boot, the start screen, and Escape in each scene.</summary>
public class StartTests
{
    [Fact]
    public void GameDataLoadsTheThreeShippedTables()
    {
        Game.Home();
        GameData data = GameData.Instance;
        Assert.Equal(6, data.m_dataLD.Length);
        Assert.Equal(6, data.m_dataID.Length);
        Assert.Equal(6, data.m_dataED.Length);
        XmlReader.LevelData level = data.m_dataLD[2];
        // The tuple compares six level fields at once, so any one wrong field fails the assert.
        Assert.Equal((2, 12, 3, 4, 1, 5), (level.level, level.targetCount, level.itemColorId, level.clearColorID, level.cylinderColorID, level.sum));
        Assert.Equal(new[] { 2, 2, 1, 0 }, level.weights.Take(4));
        Assert.Equal((2, 3, 20), (data.m_dataID[2].index, data.m_dataID[2].items[2], data.m_dataID[2].items.Length));
        Assert.Equal((6, 10, 4), (data.m_dataED[5].id, data.m_dataED[5].weights[0], data.m_dataED[5].weights[8]));
    }

    [Fact]
    public void MalformedXmlIsReportedWithItsLineAndColumn()
    {
        // The table element is never closed, so the parse fails when it reaches "</root>" on the
        // third line.
        var e = Assert.Throws<SmallXmlParserException>(() => new SecurityParser().LoadXml("<root>\n  <table level=\"1\">\n</root>"));
        Assert.Equal(3, e.Line);
        Assert.EndsWith($"At ({e.Line},{e.Column})", e.Message);
        Assert.True(e.Column > 0);
    }

    [Fact]
    public void BootInitsTheActivityShowsTheSplashThenLoadsStartScene()
    {
        Game.Home();
        // The start scene must load 0.8 s after boot, or up to one frame later because time
        // advances in whole frames.
        Assert.InRange(Game.StartSceneAt, 0.8f - 0.001f, 0.8f + Engine.FrameTime + 0.001f);
        // Take(2) checks only the first two boot calls and their order.
        Assert.Equal(new[] { "AndroidNativeInit()", "openAd(splash)" }, Game.BootCalls.Take(2));
    }

    [Fact]
    public void StartScreenShowsTheBestAndEachButtonStartsItsMode()
    {
        foreach (var (button, mode, scene) in new[] { ("StartBtnLevel", GameData.GameMode.LevelMode, "MainScene"), ("StartBtnEndless", GameData.GameMode.EndlessMode, "EndlessScene") })
        {
            Game.Home(("HightestScore", 42), ("ReviveCount", 1), ("CurSorce", 30));
            Assert.Equal("42", Game.Text("Score"));
            // The current score is set to 30 right before the click, so reading 0 afterwards shows
            // that the button reset it.
            PlayerPrefs.SetInt("CurSorce", 30);
            Game.Run("click " + button);
            Assert.Equal((mode, scene), (GameData.Instance.m_gameMode, Game.Scene));
            // The default of -1 tells a stored zero apart from a missing key.
            Assert.Equal((0, 0), (PlayerPrefs.GetInt("ReviveCount", -1), PlayerPrefs.GetInt("CurSorce", -1)));
        }
    }

    [Fact]
    public void EscapeOnTheStartScreenExitsThroughTheActivityOrQuitsTheEditor()
    {
        Game.Home();
        Game.Run("key escape");
        Assert.Contains("openExitGame()", AndroidJavaObject.Calls);
        Assert.True(Engine.QuitRequested);
        Game.Home();
        // With the platform switched to the editor, Escape must still request quit but must not
        // call the activity.
        Application.platform = RuntimePlatform.WindowsEditor;
        Game.Run("key escape");
        Assert.True(Engine.QuitRequested);
        Assert.DoesNotContain("openExitGame()", AndroidJavaObject.Calls);
    }

    [Fact]
    public void EscapeInEitherPlaySceneReturnsToStartScene()
    {
        foreach (string button in new[] { "StartBtnLevel", "StartBtnEndless" })
        {
            Game.Play(button);
            Game.Run("key escape");
            Assert.Equal("StartScene", Game.Scene);
        }
    }

    [Fact]
    public void SettingsButtonOpensThePanelAndASecondPressClosesIt()
    {
        Game.Home();
        Transform button = GameObject.Find("SettingBtn").transform, panel = GameObject.Find("SetBg").transform;
        Game.Run("click SettingBtn");
        // The twenty frames give the panel's open animation time to finish before its scale is
        // read.
        Engine.Frames(20);
        Assert.Equal(1f, panel.localScale.x, 3);
        // rotation.z is a quaternion component, so an absolute value of 1 means a half turn about
        // z in either direction.
        Assert.Equal(1f, Mathf.Abs(button.rotation.z), 3);
        Game.Run("click SettingBtn");
        Engine.Frames(20);
        Assert.Equal(0f, panel.localScale.x, 3);
        Assert.Equal(0f, button.rotation.z, 3);
    }
}
