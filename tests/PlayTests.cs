/*
 * Exercises level play from boot to scoring. The ball bounces on the tower, turning the tower by
 * swipe or drag puts a gap under it, and each gap passed adds points that grow with the streak.
 * Also covers streak smashes versus deaths on danger pieces, the bounce height and streak reset,
 * moving the second cylinder below with new segments up to the victory segment, the camera follow,
 * and the snag and star animations. Segments are placed with Game.Spawn at height 40, and
 * Game.Over puts the ball over a chosen piece.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>Level play: the tower, turning it, gaps, the ball, recycling, the camera, animations.</summary>
public class PlayTests
{
    static GameControll Level { get { return GameControll.Instance; } }

    [Fact]
    public void BootClickLevelThenTheBallBouncesAndScoresThroughAGapAfterTurning()
    {
        // IsNoviceGuide is stored as 1, the value the drag test below shows is saved after the
        // first turn.
        Game.Home(("IsNoviceGuide", 1));
        Assert.Equal("", Game.Run("click StartBtnLevel"));
        float start = Game.Ball.position.y, lowest = start;
        // The lowest height is tracked until the ball rises more than 1 above it, that is, until
        // the first bounce has happened.
        Assert.True(Game.Until(() => (lowest = System.Math.Min(lowest, Game.Ball.position.y)) < Game.Ball.position.y - 1, 120));
        // 27.2 is just above the first segment's height of 27 seen in the next test.
        Assert.InRange(lowest, 27.2f, start);
        Assert.Contains("under the ball: sector, turn to its gap: 90", Game.Run("state"));
        // A swipe of -108 turns 10 degrees in the next test, so -972, nine times as far, gives the
        // 90 degrees the state asked for.
        Game.Run("swipe -972");
        Assert.Contains("under the ball: gap", Game.Run("state"));
        Assert.True(Game.Until(() => Level.m_score == 1, 120));
        Assert.Contains("text ScoreText: 1", Game.Run("state"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LevelStartsFromItsDataAndTheTowerTurnsBySwipeOrDrag()
    {
        Game.Play("StartBtnLevel", ("GameLevel", 2));
        Assert.Equal(("2", "3"), (Level.m_curLevel.text, Level.m_nextLevel.text));
        Transform cylinder = Game.Cylinder(0);
        // The filter keeps only built segments: children with a MeshCollider or without children
        // of their own, and moveSign, are left out.
        Transform[] segments = Game.Children(cylinder).Where(c => c.GetComponent<MeshCollider>() == null && c.childCount > 0 && c.name != "moveSign").ToArray();
        Assert.Equal(7, segments.Length);
        Assert.Equal(("safe(Clone)", 27f), (segments[0].name, segments[0].position.y));
        // For level 2 the sectors must be blue and the tower mesh black.
        Assert.Equal(new Color(0, 0.4f, 1), segments[1].GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
        Assert.Equal(Color.black, Game.Named(cylinder, "cylinder01").GetComponent<Renderer>().sharedMaterial.color);
        Transform tower = GameObject.Find("GameCylinder").transform;
        Assert.True(Level.m_noviceGuide.activeSelf);
        Game.Run("swipe -108");
        // A swipe of -108 must leave the tower at 10 degrees, to one decimal place.
        Assert.Equal(10f, Game.Yaw(tower.rotation * Vector3.forward), 1);
        Assert.False(Level.m_noviceGuide.activeSelf);

        Game.Play("StartBtnLevel");
        // On the editor platform the drag command turns the tower: a drag of -3 must give 30
        // degrees, 10 per unit.
        Application.platform = RuntimePlatform.WindowsEditor;
        Assert.True(Level.m_noviceGuide.activeSelf);
        Game.Run("drag -3");
        Assert.Equal(30f, Game.Yaw(GameObject.Find("GameCylinder").transform.rotation * Vector3.forward), 0);
        Assert.False(Level.m_noviceGuide.activeSelf);
        // The first turn stores IsNoviceGuide as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("IsNoviceGuide", 0));
        // A score above the stored best must be saved as HightestScore within one frame.
        Level.m_score = 5;
        Engine.Frame();
        Assert.Equal(5, PlayerPrefs.GetInt("HightestScore", 0));
    }

    [Fact]
    public void FiveGapsInARowScoreOneToFourBreakTheSegmentsAndSmashColourFromTheFourth()
    {
        Game.Play("StartBtnLevel", ("IsNoviceGuide", 1));
        var gains = new List<int>();
        Transform[] firstPieces = null, fourthPieces = null;
        // Each pass turns the next gap under the ball and records how much the score rose when it
        // went through.
        for (int i = 0; i < 5; i++)
        {
            Transform gap = Game.NextGap();
            Transform[] pieces = Game.Children(gap.parent).Where(p => p.name == "sector").ToArray();
            if (i == 0) firstPieces = pieces;
            if (i == 3) fourthPieces = pieces;
            Game.Turn(gap);
            int before = Level.m_score;
            Assert.True(Game.Until(() => Level.m_score != before, 120));
            gains.Add(Level.m_score - before);
            // Each gain must also appear as a floating "+n" text.
            Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.name == "flutter(Clone)" && t.text == "+" + gains[i]);
            if (i == 0)
            {
                Assert.All(pieces, p => Assert.NotNull(p.GetComponent<Rigidbody>()));
                Assert.Equal(Level.m_sectorMaterial, pieces[0].GetComponent<Renderer>().sharedMaterial);
            }
        }
        // Gains rise 1, 2, 3, 4 with the streak and stay at 4 for the fifth gap.
        Assert.Equal(new[] { 1, 2, 3, 4, 4 }, gains);
        Engine.Frames(10);
        // From the fourth gap on, broken pieces turn orange and are moved under the camera.
        Assert.Equal(new Color(1, 0.5f, 0), fourthPieces[0].GetComponent<Renderer>().sharedMaterial.color);
        Assert.Equal("GameCamera", fourthPieces[0].parent.name);
        Engine.Frames(30);
        // Forty frames later the broken pieces are destroyed; Unity's == reports destroyed objects
        // as null.
        Assert.All(firstPieces.Concat(fourthPieces), p => Assert.True(p == null));
        Assert.Empty(Engine.Errors);
        // A snag's hook must also be carried under the camera when its segment is passed, with a
        // streak of 0 or 3.
        foreach (int streak in new[] { 0, 3 })
        {
            Game.Play();
            Transform segment = Game.Spawn(2, 40), hook = Game.Named(segment, "snag").GetChild(0);
            Game.Over(segment.GetComponentInChildren<CliderListener>().transform);
            Level.m_breakForce = streak;
            Assert.True(Game.Until(() => Level.m_score > 0, 30));
            Engine.Frames(3);
            Assert.True(hook != null && hook.parent.name == "GameCamera");
        }
    }

    [Fact]
    public void ABounceLifts28AndClearsTheStreakWhenItEnds()
    {
        Game.Play();
        // A streak of 2 is set before the landing so the test can see when it clears.
        Level.m_breakForce = 2;
        Rigidbody body = Game.Ball.GetComponent<Rigidbody>();
        // A vertical speed above -9 marks the landing, when the fall is reversed.
        Assert.True(Game.Until(() => body.velocity.y > -9, 30));
        // m_posBounce is private to EggMove, so reflection reads the contact point the bounce
        // starts from.
        float contact = ((Vector3)typeof(EggMove).GetField("m_posBounce", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(EggMove.Instance)).y;
        Engine.Frames(20);
        // 20 frames into the bounce the streak is still 2: it must clear only when the bounce
        // ends.
        Assert.Equal(2, Level.m_breakForce);
        float highest = 0;
        Assert.True(Game.Until(() => (highest = System.Math.Max(highest, Game.Ball.position.y)) > 0 && Level.m_breakForce == 0, 20));
        // The peak must be 2.8 above the contact point, and by the time the streak resets the ball
        // is falling at -10 again.
        Assert.Equal(contact + 2.8f, highest, 2);
        Assert.Equal(-10f, body.velocity.y, 1);
    }

    [Fact]
    public void InAStreakAContactSmashesTheSegmentForTenElseDangerEndsTheRun()
    {
        // With a streak of 3, touching a sector, danger piece or snag hook must smash the segment
        // for 10 points, count one target, keep the run going and leave the ball white once the
        // streak ends.
        foreach (string name in new[] { "sector", "danger", "snag" })
        {
            Game.Play();
            Transform segment = Game.Spawn(name == "snag" ? 2 : 1, 40);
            Transform piece = name == "snag" ? Game.Named(segment, name).GetChild(0) : Game.Named(segment, name);
            Game.Over(piece);
            Level.m_breakForce = 3;
            Assert.True(Game.Until(() => Level.m_score == 10, 30));
            Assert.Equal(1, Level.m_curTarget);
            Assert.False(Level.m_isGameOver);
            Engine.Frames(3);
            Assert.True(piece != null && piece.parent.name == "GameCamera");
            Assert.True(Game.Until(() => Level.m_breakForce == 0, 30));
            Assert.Equal(Color.white, Game.Ball.GetComponent<MeshRenderer>().sharedMaterial.color);
        }
        // Without a streak a danger piece or hook ends the run, freezing the ball and recording
        // the failed cylinder and height 40.
        foreach (int kind in new[] { 1, 2 })
        {
            Game.Play();
            Transform segment = Game.Spawn(kind, 40);
            Transform danger = kind == 1 ? Game.Named(segment, "danger") : Game.Named(segment, "snag").GetChild(0);
            Game.Over(danger);
            Assert.True(Game.Until(() => Level.m_isGameOver, 30));
            Assert.Equal((Game.Cylinder(0).gameObject, 40f), (Level.m_failedCylinder, Level.m_failedPos));
            Assert.True(Game.Ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0, Level.m_score);
        }
    }

    [Fact]
    public void PassingAMoveSignMovesTheOtherCylinderBelowWithNewSegmentsUpToTheVictorySegment()
    {
        Game.Play();
        // Putting the ball at 14 passes the first cylinder's move sign.
        Game.Ball.position = new Vector3(0, 14, -2);
        Engine.Frames(2);
        Transform other = Game.Cylinder(1);
        // The other cylinder goes 56 below 28, to -28.
        Assert.Equal(28 - 56f, other.position.y);
        Transform[] children = Game.Children(other);
        Assert.Equal(1, children.Count(c => c.name == "moveSign(Clone)"));
        Transform[] segments = children.Where(c => c.name.EndsWith("(Clone)") && c.name != "moveSign(Clone)").ToArray();
        // The first cylinder holds 7 segments, so the second gets the rest of the level's count,
        // ending with the victory segment.
        Assert.Equal(Level.m_targetCount - 7, segments.Length);
        Assert.Equal("final(Clone)", segments.Last().name);
        Assert.Equal("victory", segments.Last().GetComponentInChildren<CliderListener>().tag);
        Assert.Equal(Level.m_targetCount, Level.m_itemCount);
    }

    [Fact]
    public void TheCameraStaysWhileTheBallBouncesNearAndFollowsItBeyond()
    {
        Game.Play();
        Transform camera = GameObject.Find("GameCamera").transform;
        float y = camera.position.y;
        Engine.Frames(90);
        // While the ball bounces in place for 90 frames the camera must not move.
        Assert.Equal(y, camera.position.y);
        Assert.True(Game.Until(() => Game.Ball.GetComponent<Rigidbody>().velocity.y <= -10, 60));
        Game.Ball.position = new Vector3(0, 18, -2);
        Engine.Frames(5);
        // Once the ball falls at -10 and is put at 18, the camera must follow down at least 0.5
        // but stay at least 0.7 above it.
        Assert.InRange(camera.position.y, 18.7f, y - 0.5f);
    }

    [Fact]
    public void ASnagSwingsOnTheSegmentsCloneAndAStarTurns60DegreesASecond()
    {
        Game.Play();
        Transform snag = Game.Named(Game.Spawn(2, 40), "snag");
        // Pool index 4 holds a star, placed at 44.
        Transform star = Game.Children(Game.Spawn(4, 44)).First(c => c.GetComponent<StarMove>() != null);
        Quaternion before = star.localRotation;
        Engine.Frames(60);
        Quaternion turn = Quaternion.Inverse(before) * star.localRotation;
        // The turn angle is 2·acos|w| of the relative quaternion; after 60 frames it must be 60
        // degrees.
        Assert.Equal(60f, 2 * System.MathF.Acos(System.Math.Min(1, System.Math.Abs(turn.w))) * 180 / System.MathF.PI, 0);
        Engine.Frames(60);
        Quaternion swung = Quaternion.Euler(0, 0, -36);
        // A quaternion dot product of magnitude 1 means the snag stands at -36 degrees around z
        // after 120 frames, whichever sign the quaternion has.
        Assert.Equal(1f, System.Math.Abs(swung.x * snag.localRotation.x + swung.y * snag.localRotation.y + swung.z * snag.localRotation.z + swung.w * snag.localRotation.w), 3);
        // The pool prefab's child stays unrotated, so the swing runs on the spawned clone only.
        Assert.Equal(1f, Level.m_prefabsPool[2].transform.GetChild(8).localRotation.w);
    }
}
