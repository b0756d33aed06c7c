/*
 * Runs the example's scenes through the game's scripts on the stub engine and checks the results
 * through the loaded level, PlayerPrefs, object positions and the textures drawn in the last
 * frame. The engine, Time, Screen and PlayerPrefs are all static, so tests must not run in
 * parallel, and each test starts with Open, which clears prefs, resets an 800x600 window and
 * restarts the engine at one level. Play then advances 0.05 s frames with one axis held and stops
 * early once another level loads or a condition holds. Click places a click inside a rect and
 * plays one frame, because GUI.Button only sees Engine.Click during that frame's OnGUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scenes on the stand-in engine, played through the game's scripts.
public class GameTests
{
    /// <summary>
    /// This is the first active object tagged Player. A reload lays out a new player, so tests
    /// detect a restart with player != Player.
    /// </summary>
    static Transform Player => GameObject.FindWithTag("Player").transform;
    /// <summary>
    /// y 0.5 sets the player's unit-high controller box on the ground. The box's bottom is at 0.5 -
    /// 0.5 = 0, which is the ground's top (-0.5 + 1/2).
    /// </summary>
    static void At(float x) => Player.position = new Vector3(x, 0.5f, 0);

    static void Open(int level)
    {
        PlayerPrefs.DeleteAll();
        (Screen.width, Screen.height, Screen.fullScreen) = (800, 600, false);
        Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        Engine.Start(Scenes.Names, Scenes.LayOut, level);
    }

    // Opens a level, sets it up before its first frame, and plays past the fade.
    static void Enter(int level, Action setUp = null)
    {
        Open(level);
        setUp?.Invoke();
        // The fade ends within 1.1 s of real time (see the fade test), so 1.2 s leaves the level
        // running at normal speed.
        Play(1.2f);
    }

    // Frames of 1/20 s with an axis held, until another level loads or until holds.
    static void Play(float seconds = 0.05f, float horizontal = 0, Func<bool> until = null, string axis = "Horizontal")
    {
        // The loop compares level indexes, so reloading the same level does not stop it. Tests
        // that expect a restart pass until instead. until is checked before every frame, including
        // the first.
        for (var (t, level) = (0f, Application.loadedLevel); t < seconds && level == Application.loadedLevel && until?.Invoke() != true; t += 0.05f)
        {
            // Engine.Frame clears Axes after every frame, so the axis has to be set again each
            // time.
            Engine.Axes[axis] = horizontal;
            Engine.Frame(0.05f);
        }
    }

    static void Click(Rect r)
    {
        // Rect.Contains includes the left and top edges, so a point one unit in lands inside any
        // rect wider and taller than 1.
        Engine.Click = new Vector2(r.x + 1, r.y + 1);
        Play();
    }

    [Fact]
    public void LevelSelectionShowsProgressAndLoadsTheClickedLevel()
    {
        Open(0);
        // This is set before the first frame, so the first OnGUI already draws Level3 as done.
        PlayerPrefs.SetInt("Level3", 1);
        Play();
        var images = Engine.Find<LevelSelectManager>().ImageList;
        var drawn = Engine.Drawn.ToList();
        // The expected textures are the ten level images with the third swapped for images[12],
        // which is the "level3 done" image (12 % 10 + 1 = 3), followed by the title at images[20].
        Assert.Equal(images.Take(10).Select((image, i) => i == 2 ? images[12] : image).Append(images[20]), drawn.Select(d => d.texture));
        // The buttons form a 5-by-2 grid. For example, i = 7 must share x with drawn[2] and y with
        // drawn[5].
        Assert.All(drawn.Take(10), (d, i) => Assert.Equal((drawn[i % 5].rect.x, drawn[i / 5 * 5].rect.y), (d.rect.x, d.rect.y)));
        // GUI y grows downward, so the title sits above the first row, the first row above the
        // second, and columns run left to right.
        Assert.True(drawn[10].rect.y < drawn[0].rect.y && drawn[0].rect.y < drawn[5].rect.y && drawn[0].rect.x < drawn[1].rect.x);
        Engine.Keys.Add(KeyCode.R);
        Play();
        Assert.Equal(0, PlayerPrefs.GetInt("Level3"));
        // drawn[6] is the second button of the second row, which is expected to open Level7.
        Click(drawn[6].rect);
        Assert.Equal("Level7", Application.loadedLevelName);
    }

    [Fact]
    public void TheFirstGameManagerIsKeptAcrossLevelsWithItsChaosLevel()
    {
        Open(1);
        Assert.Equal(100, GameManager.Instance().ChaosLevel);
        PlayerPrefs.SetFloat("ChaosLevel", 50);
        // Engine.Start destroys every object, kept ones too, so this fresh manager has to read the
        // ChaosLevel saved above.
        Engine.Start(Scenes.Names, Scenes.LayOut, 1);
        var first = GameManager.Instance();
        Assert.Equal(50, first.ChaosLevel);
        Application.LoadLevel(2);
        Play();
        Assert.Same(first, GameManager.Instance());
        // After the load, only the first, kept manager remains, not the one the new scene laid
        // out.
        Assert.Single(Engine.Objects, o => o.name == "GameManager");
        first.ChaosLevel = 30;
        first.Save();
        Assert.Equal(30, PlayerPrefs.GetFloat("ChaosLevel"));
    }

    [Fact]
    public void ANewLevelFadesInWhilePausedButARestartOrTheSelectionDoesNot()
    {
        Open(1);
        var bg = GameManager.Instance().bg;
        Play();
        Assert.Equal((0f, 1f), (Time.timeScale, Engine.Drawn.Single(d => d.texture == bg).color.a));
        // Frame is called directly because realtimeSinceStartup keeps advancing while timeScale is
        // 0. The alpha is rounded to absorb float error.
        Engine.Frame(0.5f);
        Assert.Equal((0f, 0.5f), (Time.timeScale, MathF.Round(Engine.Drawn.Single(d => d.texture == bg).color.a, 3)));
        Engine.Frame(0.6f);
        Assert.Equal(1, Time.timeScale);
        GameManager.Instance().Reset();
        Play(0.1f);
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain(Engine.Drawn, d => d.texture == bg);
        Open(0);
        Play();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LevelButtonsRestartOrGoBackAndPDeletesProgress()
    {
        Enter(3);
        var game = GameManager.Instance();
        var restart = Engine.Drawn.Single(d => d.texture == game.PauseTexture).rect;
        var back = Engine.Drawn.Single(d => d.texture == game.ResumeTexture).rect;
        Assert.True(restart.x > 400 && back.x < 400);
        var player = Player;
        Click(restart);
        Assert.True(Application.loadedLevelName == "Level3" && player != Player);
        PlayerPrefs.SetInt("Level1", 1);
        Engine.Keys.Add(KeyCode.P);
        Play();
        Assert.Equal(0, PlayerPrefs.GetInt("Level1"));
        // The button is pressed during Click's frame, but the new scene is laid out only after
        // that frame's OnGUI. The extra Play draws the selection screen.
        Click(back);
        Play();
        Assert.Equal("LevelSelection", Application.loadedLevelName);
        Assert.DoesNotContain(Engine.Drawn, d => d.texture == game.PauseTexture || d.texture == game.ResumeTexture);
    }

    [Theory]
    [InlineData(1, "Level2")]
    [InlineData(10, "LevelSelection")]
    public void StandingInTheFinishForASecondFinishesTheLevel(int level, string next)
    {
        Enter(level);
        // The reference is taken before the load, so it still reaches the finished level's cutout
        // material afterward.
        var cutout = Engine.Find<Cutout>();
        // Level 10 has no next level, so finishing it leads back to the selection. Play stops as
        // soon as the new level index loads.
        Play(10, 1);
        Assert.Equal((next, 1), (Application.loadedLevelName, PlayerPrefs.GetInt("Level" + level)));
        Assert.True(cutout.renderer.material.GetFloat("_Cutoff") > 0.5f);
    }

    [Fact]
    public void LeavingTheFinishWithinASecondCancelsIt()
    {
        Enter(1);
        var cutout = Engine.Find<Cutout>();
        // The player walks right until the cutout first reacts to the finish.
        Play(10, 1, () => !cutout.shouldShow);
        Play(0.4f, -1);
        Assert.True(cutout.shouldShow);
        Play(2);
        Assert.Equal(("Level1", 0f), (Application.loadedLevelName, cutout.renderer.material.GetFloat("_Cutoff")));
        Play(10, 1, () => !cutout.shouldShow);
        // Restarting while inside the finish and then walking in again must still lead to Level2.
        Click(Engine.Drawn.Single(d => d.texture == GameManager.Instance().PauseTexture).rect);
        Play(10, 1);
        Assert.Equal("Level2", Application.loadedLevelName);
    }

    [Fact]
    public void TouchingSpikesPlaysTheDeathSoundAndReloadsTheLevel()
    {
        Enter(2);
        var game = GameManager.Instance();
        var player = Player;
        // Death reloads the same level, which Play's level check misses, so until stops on the new
        // player. The spikes are at x = -4.
        Play(5, -1, () => player != Player);
        Assert.Same(game.Sounds[0], game.GetComponent<AudioSource>().played.Single());
        Assert.True(Application.loadedLevelName == "Level2" && player != Player);
    }

    [Fact]
    public void ThePlayerWalksMirroredJumpsUnderACeilingAndClimbsOnlyALadder()
    {
        Enter(1);
        Play(0.5f, -1);
        // The tolerance is one decimal place, so after 0.5 s of walking left the player is near
        // -1.
        Assert.Equal(-1, Player.position.x, 1);
        Player.GetComponent<PlayerController>().isMirrored = true;
        Play(0.5f, -1);
        Assert.Equal(0, Player.position.x, 1);
        // Keys are cleared after each frame, so Space counts as pressed for one frame only.
        Engine.Keys.Add(KeyCode.Space);
        Play(0.3f);
        Assert.True(Player.position.y > 1.5f);
        Play(1);
        Assert.Equal(0.5f, Player.position.y, 2);
        // The ceiling's bottom is at 1.5, below the height the open jump passed. The player is
        // expected back on the ground within 0.4 s.
        Scenes.Put("Ceiling", 0, 2, 3, 1);
        Engine.Keys.Add(KeyCode.Space);
        Play(0.4f);
        Assert.Equal(0.5f, Player.position.y, 2);
        At(6);
        Play(0.5f, 1, axis: "Vertical");
        Assert.Equal(0.5f, Player.position.y, 2);
        // The ladder trigger spans y 0 to 6 at x = 6, around the player. Only there does the
        // Vertical axis lift the player.
        Scenes.Put("Ladder", 6, 3, 1, 6, "Ladder", trigger: true);
        Play(0.5f, 1, axis: "Vertical");
        Assert.True(Player.position.y > 0.9f);
    }

    [Fact]
    public void ThePlayerIsPushedOffAnEdgeAwayFromAWallAndSlowsToAStop()
    {
        Enter(1);
        // The ground ends at x = 15, so a player centered at 15.3 overhangs the edge and is
        // expected to be pushed further out.
        At(15.3f);
        Play(0.1f);
        Assert.True(Player.position.x > 15.3f);
        // This block sits level with the ground from x = 15.7 to 16.7. With it in place, the same
        // overhang is expected to push the player back left.
        Scenes.Put("Wall", 16.2f, -0.5f, 1, 1);
        At(15.3f);
        Play(0.1f);
        Assert.True(Player.position.x < 15.3f);
        At(0);
        Play(0.5f, -1);
        Player.GetComponent<PlayerController>().canMove = false;
        Play(3, -1);
        // The player starts near -1 with canMove false. Holding left then carries the player only
        // a little further before stopping, well short of the spikes.
        Assert.InRange(Player.position.x, -2.1f, -1.5f);
    }

    [Fact]
    public void ALeverFlipsOnlyFromTheSideItLeansTowardAndTogglesTheDoor()
    {
        Enter(1);
        var lever = Engine.Find<Lever>();
        // This spot is on the lever's right, away from the side its Toggle of -1 leans toward, and
        // the stick is expected to stay at 90 degrees.
        At(2.8f);
        Play(1);
        Assert.True(lever.Toggle == -1 && lever.ToggleObject.activeSelf);
        Assert.Equal(90, lever.Stick.localEulerAngles.z, 0);
        At(0);
        Play(3, 1);
        // Past x = 5 means the player walked through where the door stood at 4.5.
        Assert.True(lever.Toggle == 1 && !lever.ToggleObject.activeSelf && Player.position.x > 5);
        Assert.Equal(0, lever.Stick.localEulerAngles.z, 0);
    }

    [Theory]
    [InlineData(100, false, 2.5f)]
    [InlineData(50, false, 0.5f)]
    [InlineData(100, true, 0.5f)]
    public void AChaosBlockMovesToItsOffsetWhileThePlayerIsNearUnlessCalmOrInversed(float chaos, bool inversed, float nearY)
    {
        // setUp runs before the first frame, so the block's Start already sees these values.
        Enter(1, () => (GameManager.Instance().ChaosLevel, Engine.Find<ChaosBlock>().isInversed) = (chaos, inversed));
        var block = Engine.Find<ChaosBlock>().transform;
        At(6);
        Play(0.5f);
        Assert.Equal(nearY, block.position.y);
        At(0);
        Play(0.5f);
        // Far away, the block is at the other of its two heights, 3 - nearY. That is 0.5 when
        // nearY is 2.5, and 2.5 when it is 0.5.
        Assert.Equal(3 - nearY, block.position.y);
    }

    [Fact]
    public void AChaosBlockCanAppearAndSpinOnlyWithNothingBetween()
    {
        Enter(1, () =>
        {
            var b = Engine.Find<ChaosBlock>();
            (b.ShouldMove, b.ShouldAppear, b.ShouldRotate, b.ShouldRayCheck, b.MaximumTriggerDistance) = (false, true, true, true, new Vector2(6, 2));
        });
        var block = Engine.Find<ChaosBlock>().transform;
        // At x = 3, the door at 4.5 stands between the player and the block at 7.5, so the block
        // is expected neither to appear nor to turn.
        At(3);
        Play(0.1f);
        Assert.True(block.position.y == 0.5f && block.localEulerAngles.z == 0);
        Engine.Find<Lever>().ToggleObject.SetActive(false);
        Play(0.05f);
        Assert.True(block.position.y == 2.5f && block.localEulerAngles.z > 0);
        // At x = -2 the player is 9.5 units from the block, beyond the trigger distance of 6, so
        // the block is expected back at rest.
        At(-2);
        Play(1);
        Assert.Equal((0.5f, 0f), (block.position.y, MathF.Round(block.localEulerAngles.z, 2)));
    }

    [Fact]
    public void TheCameraSizeFollowsTheScreenHeight()
    {
        Open(1);
        var camera = Engine.Find<Camera>();
        // Both expected sizes equal the screen height / 32: 600 / 32 = 18.75 and 480 / 32 = 15.
        Assert.Equal(18.75f, camera.orthographicSize);
        Screen.height = 480;
        Play();
        Assert.Equal(15, camera.orthographicSize);
    }

    class Receiver : MonoBehaviour
    {
        public int calls;
        /// <summary>
        /// Engine.Send looks up non-public methods too, so this private handler is reached.
        /// </summary>
        void OnScreenResize() => calls++;
    }

    [Fact]
    public void AResizeIsAppliedAndToldToReceiversAndDelegates()
    {
        Open(1);
        var watcher = Engine.Find<ResizeWatcher>();
        var receiver = new GameObject("Receiver").AddComponent<Receiver>();
        var told = new List<string>();
        watcher.resizeMessageReceivers = new[] { receiver.gameObject };
        watcher.AddResizeDelegate((width, height, fullscreen) => told.Add($"{width}x{height} {fullscreen}"));
        Play();
        (Screen.width, Screen.height) = (1024, 768);
        Play();
        Assert.Equal(("1024x768 False", 1), (told.Single(), receiver.calls));
        (Screen.width, Screen.height) = (2560, 1440);
        // 2560x1440 is larger than the current 1920x1080 resolution. It is expected to bring a
        // second 1024x768 windowed report, not a new size.
        Play();
        Screen.fullScreen = true;
        Play();
        watcher.toSmallestFullscreen = true;
        Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
        Screen.width = 1000;
        // From the list, a width of 1000 is expected to pick 1280x720, skipping the smaller
        // 800x600.
        Play();
        Assert.Equal(new[] { "1024x768 False", "1024x768 False", "1920x1080 True", "1280x720 True" }, told);
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
    }
}
