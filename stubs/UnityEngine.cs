// Stand-in for the Unity engine, not Unity: the members the game's scripts call, as Unity documents them, and
// Engine, the host's side. The game is 2D: every collider is an axis-aligned box in x and y on its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;
public class Object
{
    public string name;
    internal virtual bool Alive => true;
    /// <summary>
    /// Destroy removes and marks the object at once in this stub and accepts only a GameObject.
    /// Unity delays destruction until after the current Update loop and can also destroy single
    /// components.
    /// </summary>
    public static void Destroy(Object obj) { Engine.Objects.Remove((GameObject)obj); ((GameObject)obj).dead = true; }
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    public static bool operator ==(Object a, Object b) => a is null || !a.Alive ? b is null || !b.Alive : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
}

public class Texture : Object { }
public class Texture2D : Texture { }
public class AudioClip : Object { }
public class GUIStyle { }
public class GUISkin : Object { public GUIStyle GetStyle(string styleName) => new GUIStyle(); }

public class Material : Object
{
    readonly Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public readonly Transform transform;
    internal bool dead, kept;
    internal readonly List<Component> components = new();
    internal override bool Alive => !dead;

    public GameObject(string name)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        Engine.Objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject FindWithTag(string tag) => Engine.Objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    /// <summary>
    /// options is ignored here. In Unity, RequireReceiver logs an error when no component on the
    /// object has the method.
    /// </summary>
    public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName);
    internal void Send(string methodName, params object[] args) { foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, methodName, args); }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b) Engine.Send(b, "Awake");
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    internal override bool Alive => gameObject.Alive;
    public Transform transform => gameObject.transform;
    public Renderer renderer => GetComponent<Renderer>();
    public Camera camera => GetComponent<Camera>();
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;
}

public class Transform : Component
{
    public Vector3 position, localEulerAngles;
    float Z => localEulerAngles.z * MathF.PI / 180;
    public Vector3 up => new(-MathF.Sin(Z), MathF.Cos(Z), 0);
    public Vector3 right => new(MathF.Cos(Z), MathF.Sin(Z), 0);
    /// <summary>
    /// Only the sign of axis.z is used here, so the stub turns about z alone. Unity rotates about
    /// whatever axis is given.
    /// </summary>
    public void Rotate(Vector3 axis, float angle) => localEulerAngles.z = Mathf.Repeat(localEulerAngles.z + Math.Sign(axis.z) * angle, 360);
}

public class MonoBehaviour : Component
{
    internal bool started;
    public void StartCoroutine_Auto(IEnumerator routine) => Engine.Run(this, routine);
}

public class AudioSource : Component
{
    public readonly List<AudioClip> played = new();
    public void PlayOneShot(AudioClip clip) => played.Add(clip);
}

/// <summary>
/// material is one plain field in this stub. Unity's renderer.material makes a copy of the material
/// for this renderer the first time it is read and returns that copy.
/// </summary>
public class Renderer : Component { public Material material = new(); }
public class Camera : Component { public float orthographicSize; }

public class Collider : Component
{
    public Vector3 size = new(1, 1, 1);
    public bool isTrigger;
    internal Vector3 Min => transform.position - size / 2;
    internal Vector3 Max => transform.position + size / 2;
    internal bool Overlaps(Collider c, int axis) => Min[axis] < c.Max[axis] - 1e-4f && c.Min[axis] < Max[axis] - 1e-4f;
}

public class CharacterController : Collider
{
    public bool isGrounded;
    List<Collider> touching = new();

    public void Move(Vector3 motion)
    {
        isGrounded = false;
        for (int i = 0; i < 2; i++)
        {
            float m = motion[i];
            foreach (var c in Engine.Colliders().Where(c => c != this && !c.isTrigger && Overlaps(c, 1 - i)))
            {
                float gap = m > 0 ? c.Min[i] - Max[i] : c.Max[i] - Min[i];
                if (m > 0 ? gap > -1e-3f && gap < m : gap < 1e-3f && gap > m) { m = gap; isGrounded |= i == 1 && motion.y < 0; }
            }
            var p = transform.position;
            p[i] += m;
            transform.position = p;
        }
        var now = Engine.Colliders().Where(c => c.isTrigger && Overlaps(c, 0) && Overlaps(c, 1)).ToList();
        foreach (var c in now.Except(touching)) gameObject.Send("OnTriggerEnter", c);
        foreach (var c in touching.Except(now)) gameObject.Send("OnTriggerExit", c);
        touching = now;
    }
}

public struct RaycastHit { }

public record struct LayerMask(int value)
{
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new(value);
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, maxDistance, 0, layerMask);

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        // hitInfo is always left empty in this stub, whereas Unity fills it with the hit point,
        // normal and collider.
        hitInfo = default;
        return Cast(origin, direction, maxDistance, radius, layerMask);
    }

    public static bool Linecast(Vector3 start, Vector3 end) => Cast(start, end - start, 1, 0, ~4);

    static bool Cast(Vector3 o, Vector3 d, float distance, float radius, int mask) =>
        Engine.Colliders().Any(c => !c.isTrigger && (mask >> c.gameObject.layer & 1) == 1 && Hits(c, o, d, distance, radius));

    // The ray o + t d, 0 <= t <= far, from outside the box grown by the radius (a zero d[i] gives infinities).
    static bool Hits(Collider c, Vector3 o, Vector3 d, float far, float radius)
    {
        float near = 0;
        bool inside = true;
        for (int i = 0; i < 2; i++)
        {
            float lo = c.Min[i] - radius - o[i], hi = c.Max[i] + radius - o[i];
            inside &= lo < 0 && hi > 0;
            near = Math.Max(near, Math.Min(lo / d[i], hi / d[i]));
            far = Math.Min(far, Math.Max(lo / d[i], hi / d[i]));
        }
        return !inside && near <= far;
    }
}

public static class Time
{
    public static float time, deltaTime, timeScale = 1, realtimeSinceStartup;
}

public static class Application
{
    public static int loadedLevel;
    internal static int pending = -1;
    public static string loadedLevelName => Engine.Scenes[loadedLevel];
    public static void LoadLevel(int index) => pending = index;
    public static void LoadLevel(string name) => pending = Array.IndexOf(Engine.Scenes, name);
}

public static class PlayerPrefs
{
    /// <summary>
    /// Prefs live only in memory for the process in this stub, while Unity saves them to disk
    /// between runs.
    /// </summary>
    static readonly Dictionary<string, object> prefs = new();
    public static float GetFloat(string key, float defaultValue = 0) => prefs.GetValueOrDefault(key) is float f ? f : defaultValue;
    public static void SetFloat(string key, float value) => prefs[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => prefs.GetValueOrDefault(key) is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static void DeleteAll() => prefs.Clear();
}

public enum KeyCode { Space, P, R }

public static class Input
{
    /// <summary>
    /// An axis that is not set gives 0 here. Unity throws an ArgumentException for an axis that is
    /// not set up in its input settings.
    /// </summary>
    public static float GetAxisRaw(string axisName) => Engine.Axes.GetValueOrDefault(axisName);
    public static bool GetKeyDown(KeyCode key) => Engine.Keys.Contains(key);
}

public record struct Color(float r, float g, float b, float a);

public record struct Rect(float x, float y, float width, float height)
{
    public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
}

public static class GUI
{
    static GUISkin current;
    public static Color color = new(1, 1, 1, 1);
    public static GUISkin skin { get => current ?? new GUISkin(); set => current = value; }
    public static void DrawTexture(Rect position, Texture image) => Engine.Drawn.Add((position, image, color));

    public static bool Button(Rect position, Texture image, GUIStyle style)
    {
        DrawTexture(position, image);
        return Engine.Click is Vector2 click && position.Contains(click);
    }
}

public struct Resolution { public int width, height; }

public static class Screen
{
    public static int width, height;
    public static bool fullScreen;
    public static Resolution currentResolution;
    public static Resolution[] resolutions = new Resolution[0];
    /// <summary>
    /// The new size takes effect at once here. In Unity the switch happens when the current frame
    /// finishes.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
}

public record struct Vector2(float x, float y);

/// <summary>
/// Equality of this record struct is exact, whereas Unity's Vector3 == treats vectors within about
/// 1e-5 of each other as equal.
/// </summary>
public record struct Vector3(float x, float y, float z)
{
    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public float this[int i]
    {
        get => i == 0 ? x : i == 1 ? y : z;
        set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var d = target - current;
        return d.magnitude <= maxDistanceDelta ? target : current + d / d.magnitude * maxDistanceDelta;
    }
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-44f);

    public static float LerpAngle(float a, float b, float t)
    {
        float delta = Repeat(b - a, 360);
        return a + (delta > 180 ? delta - 360 : delta) * Clamp01(t);
    }
}

// The host's side: the scenes and their layout, the objects, the next frame's input, the last frame's drawing.
public static class Engine
{
    public static string[] Scenes;
    public static Action<string> LayOut;
    public static readonly List<GameObject> Objects = new();
    public static readonly Dictionary<string, float> Axes = new();
    public static readonly HashSet<KeyCode> Keys = new();
    public static Vector2? Click;
    public static readonly List<(Rect rect, Texture texture, Color color)> Drawn = new();
    static readonly List<(MonoBehaviour behaviour, IEnumerator routine)> routines = new();

    public static void Start(string[] scenes, Action<string> layOut, int level)
    {
        foreach (var o in Objects.ToList()) Object.Destroy(o);
        routines.Clear();
        (Time.time, Time.realtimeSinceStartup, Time.timeScale, Application.pending) = (0, 0, 1, -1);
        (Scenes, LayOut, Application.loadedLevel) = (scenes, layOut, level);
        layOut(scenes[level]);
    }

    public static void Frame(float seconds)
    {
        var due = routines.ToList();
        Time.realtimeSinceStartup += seconds;
        Time.time += Time.deltaTime = seconds * Time.timeScale;
        foreach (var b in Behaviours().Where(b => b.gameObject.activeSelf))
        {
            if (!b.started) Send(b, "Start");
            b.started = true;
            Send(b, "Update");
        }
        foreach (var r in due) if (!r.behaviour.Alive || !r.routine.MoveNext()) routines.Remove(r);
        Drawn.Clear();
        foreach (var b in Behaviours()) Send(b, "OnGUI");
        Click = null;
        Axes.Clear();
        Keys.Clear();
        if (Application.pending < 0) return;
        Application.loadedLevel = Application.pending;
        Application.pending = -1;
        foreach (var o in Objects.Where(o => !o.kept).ToList()) Object.Destroy(o);
        LayOut(Scenes[Application.loadedLevel]);
        foreach (var b in Behaviours()) Send(b, "OnLevelWasLoaded", Application.loadedLevel);
    }

    public static T Find<T>() => Objects.SelectMany(o => o.components.OfType<T>()).FirstOrDefault();
    static List<MonoBehaviour> Behaviours() => Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    internal static IEnumerable<Collider> Colliders() => Objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Collider>());
    internal static void Run(MonoBehaviour b, IEnumerator routine) { if (routine.MoveNext()) routines.Add((b, routine)); }

    internal static void Send(MonoBehaviour b, string name, params object[] args)
    {
        var method = b.Alive && b.gameObject.activeSelf ? b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
        if (method?.Invoke(b, args) is IEnumerator routine) Run(b, routine);
    }
}
