// The start: does the host's part on the stand-in engine (stubs/). It gives the build's scenes and lays each
// out in code when it loads, plays frames with scripted input as a person plays, and prints what the game does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Last text shown for each topic; a topic prints only when its text changes.
var shown = new Dictionary<string, string>();
(Screen.width, Screen.height) = (800, 600);
// ResizeWatcher applies window sizes up to this monitor size and sets larger ones back.
Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
Engine.Start(Scenes.Names, Scenes.LayOut, 0);
Play(0.1f);
Click("level1");
// A newly loaded level fades in for about one real second with time scaled to 0, so the player
// only moves after that.
Play(1.5f);
Play(10, 1);
Play(1.5f);
Play(5, -1);
Play(0.1f);
(Screen.width, Screen.height) = (1024, 768);
Play(0.1f);
Click("back");
Play(0.1f);
ShowScreen();

void ShowScreen() => Console.WriteLine("screen: " + string.Join(", ", Engine.Drawn.Select(d => d.texture.name)));

void Click(string texture)
{
    ShowScreen();
    var r = Engine.Drawn.First(d => d.texture.name == texture).rect;
    Console.WriteLine($"click on {texture}");
    Engine.Click = new Vector2(r.x + r.width / 2, r.y + r.height / 2);
    Play(0.05f);
}

// Plays frames of 1/20 s with the Horizontal axis held, for the given seconds or until a level loads.
void Play(float seconds, float horizontal = 0)
{
    // Stops once the tagged player is a different object, which happens after a level loads. With
    // no player in the scene, both sides are null and it runs the full time.
    for (var (t, player) = (0f, GameObject.FindWithTag("Player")); t < seconds && player == GameObject.FindWithTag("Player"); t += 0.05f)
    {
        Engine.Axes["Horizontal"] = horizontal;
        var block = Engine.Find<ChaosBlock>()?.transform;
        var from = block?.position;
        Engine.Frame(0.05f);
        var lever = Engine.Find<Lever>();
        Show("lever", lever == null ? "" : $"lever at {lever.Toggle}, door {(lever.ToggleObject.activeSelf ? "shown" : "hidden")}");
        // Printed only in a frame where the block's height held still.
        if (block != null && from?.y == block.position.y) Show("block", $"chaos block at ({block.position.x}, {block.position.y})");
        Show("sounds", string.Join(", ", GameManager.Instance().GetComponent<AudioSource>().played.Select(c => c.name + " sound played")));
        Show("done", string.Join(", ", Scenes.Names.Where(n => PlayerPrefs.GetInt(n) == 1).Select(n => n + " finished")));
    }
}

void Show(string what, string now)
{
    if (now != shown.GetValueOrDefault(what, "") && now != "") Console.WriteLine(now);
    shown[what] = now;
}

// The build's scenes, LevelSelection at 0 and LevelN at N, each laid out in code; one plain layout serves all ten levels.
public static class Scenes
{
    /// <summary>
    /// Index N holds LevelN, as GameManager.FinishedLevel expects when it loads the next level by
    /// index.
    /// </summary>
    public static readonly string[] Names = new[] { "LevelSelection" }.Concat(Enumerable.Range(1, 10).Select(i => "Level" + i)).ToArray();

    public static void LayOut(string scene)
    {
        Console.WriteLine($"level loaded: {scene}");
        var manager = new GameObject("GameManager");
        // Added before GameManager, because its Awake, run by AddComponent, looks up this
        // AudioSource.
        manager.AddComponent<AudioSource>();
        var game = manager.AddComponent<GameManager>();
        game.Sounds = new[] { new AudioClip { name = "death" } };
        (game.bg, game.PauseTexture, game.ResumeTexture, game.Skin) = (Image("bg"), Image("restart"), Image("back"), new GUISkin());
        if (scene == "LevelSelection")
        {
            var select = new GameObject("LevelSelect").AddComponent<LevelSelectManager>();
            // Indices 0-9 are level1 to level10, 10-19 the same with " done", and 20 is the title;
            // i = 13 gives "level4 done".
            select.ImageList = Enumerable.Range(0, 21).Select(i => Image(i == 20 ? "title" : "level" + (i % 10 + 1) + (i < 10 ? "" : " done"))).ToList();
            return;
        }
        var camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<PixelPerfectCamera>();
        var watcher = camera.AddComponent<ResizeWatcher>();
        watcher.resizeMessageReceivers = new[] { camera };
        watcher.AddResizeDelegate((width, height, fullscreen) => Console.WriteLine($"resolution applied: {width}x{height}{(fullscreen ? " fullscreen" : "")}"));
        Put("Ground", 4, -0.5f, 22, 1);
        var player = Put("Player", 0, 0.5f, tag: "Player", layer: 2); // Ignore Raycast: line checks pass it
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerController>().layerMask = 1 << 8;
        Put("Spikes", -4, 0.5f, 1, 1, "Spikes", trigger: true);
        var lever = Put("Lever", 2, 0.5f, 1, 1, "Lever", trigger: true).AddComponent<Lever>();
        (lever.Toggle, lever.Stick, lever.ToggleObject) = (-1, Put("Stick", 2, 0.5f).transform, Put("Door", 4.5f, 1.5f, 1, 3));
        var block = Put("ChaosBlock", 7.5f, 0.5f, 1, 1).AddComponent<ChaosBlock>();
        (block.ShouldMove, block.OffsetAmount) = (true, new Vector3(0, 2, 0));
        var finish = Put("Finish", 10.5f, 1, 2, 2, "Finish", trigger: true);
        // Cutout.Update sets a value on this object's renderer material every frame.
        finish.AddComponent<Renderer>();
        finish.AddComponent<Cutout>();
        Put("Wall", 12, 1, 1, 2);
    }

    // An object at (x, y); with a width, also a box collider of that size.
    public static GameObject Put(string name, float x, float y, float width = 0, float height = 0, string tag = "Untagged", int layer = 8, bool trigger = false)
    {
        var o = new GameObject(name) { tag = tag, layer = layer };
        o.transform.position = new Vector3(x, y, 0);
        if (width > 0) (o.AddComponent<Collider>().size, o.GetComponent<Collider>().isTrigger) = (new Vector3(width, height, 1), trigger);
        return o;
    }

    static Texture2D Image(string name) => new Texture2D { name = name };
}
