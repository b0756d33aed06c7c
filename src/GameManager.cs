/*
 * Keeps one persistent manager across scenes that holds the saved ChaosLevel, fades a background
 * overlay when a scene loads, plays the death sound and moves between levels. Other scripts reach
 * it through the static Instance accessor. While isPaused is set, OnGUI holds Time.timeScale at
 * zero, so the fade is timed in real time.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GameManager : MonoBehaviour
{
    [NonSerialized]
    private static GameManager instance;
    public float ChaosLevel = 100f;
    public Texture2D ChaosBarBackground;
    public Texture2D ChaosBarForeground;
    public GUISkin Skin;
    public Texture2D PauseTexture;
    public Texture2D ResumeTexture;
    private bool isPaused = true;
    public AudioClip[] Sounds;
    private AudioSource audioSource;
    private float opacity = 1f;
    public Texture2D bg;
    private int lastLevel = -1;

    public static GameManager Instance() => GameManager.instance;

    public virtual void Awake()
    {
        // A copy that arrives with a newly loaded scene removes itself, leaving the persisting
        // instance as the only one.
        if (GameManager.Instance() != null)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
        else
        {
            GameManager.instance = this;
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
            this.Load();
        }
        this.audioSource = this.GetComponent<AudioSource>();
    }

    public virtual void Start()
    {
        this.StartCoroutine_Auto(this.OnLevelWasLoaded(Application.loadedLevel));
    }

    public virtual IEnumerator OnLevelWasLoaded(int level)
    {
        this.isPaused = true;
        this.opacity = 1f;
        Time.timeScale = 0.0f;
        float t = Time.realtimeSinceStartup;
        // Opacity drops by the real seconds elapsed, so the fade takes about one second. It is
        // skipped when the same level is reloaded or when the scene is LevelSelection.
        while ((double) this.opacity > 0.0 && (this.lastLevel != Application.loadedLevel && Application.loadedLevelName != "LevelSelection"))
        {
            yield return null;
            this.opacity -= Time.realtimeSinceStartup - t;
            t = Time.realtimeSinceStartup;
        }
        this.lastLevel = Application.loadedLevel;
        this.opacity = 0.0f;
        this.isPaused = false;
    }

    public virtual void Load() => this.ChaosLevel = PlayerPrefs.GetFloat("ChaosLevel", 100f);

    public virtual void Save() => PlayerPrefs.SetFloat("ChaosLevel", this.ChaosLevel);

    public virtual void Reset() => Application.LoadLevel(Application.loadedLevel);

    public virtual void PlayAudio(string type)
    {
        if (type != "Death")
            return;
        this.audioSource.PlayOneShot(this.Sounds[0]);
    }

    public virtual void FinishedLevel()
    {
        // Completion is stored under the scene name, and LevelSelectManager reads it back as
        // Level1 to Level10.
        PlayerPrefs.SetInt(Application.loadedLevelName, 1);
        if (Application.loadedLevelName != "Level10")
            Application.LoadLevel("Level" + (Application.loadedLevel + 1));
        else
            Application.LoadLevel("LevelSelection");
    }

    public virtual void Update()
    {
        if (GameManager.instance == null)
            GameManager.instance = this;
    }

    public virtual void OnGUI()
    {
        if (this.isPaused)
        {
            GUI.color = new Color(1f, 1f, 1f, this.opacity);
            // The rect starts two pixels off-screen so it covers the screen edges.
            GUI.DrawTexture(new Rect(-2f, -2f, (float) (Screen.width + 2), (float) (Screen.height + 2)), (Texture) this.bg);
            // GUI elements drawn later fade in as the overlay fades out.
            GUI.color = new Color(1f, 1f, 1f, 1f - this.opacity);
        }
        Time.timeScale = this.isPaused ? 0f : 1f;
        if (this.Skin != null)
            GUI.skin = this.Skin;
        if (Input.GetKeyDown(KeyCode.P))
            PlayerPrefs.DeleteAll();
        if (Application.loadedLevelName == "LevelSelection")
            return;
        // The top-right button reloads the current scene, and the top-left button below it returns
        // to LevelSelection.
        if (GUI.Button(new Rect((float) (Screen.width - 42), 10f, 32f, 21f), (Texture) this.PauseTexture, GUI.skin.GetStyle("Invisible")))
            this.Reset();
        if (!GUI.Button(new Rect(10f, 10f, 16f, 21f), (Texture) this.ResumeTexture, GUI.skin.GetStyle("Invisible")))
            return;
        Application.LoadLevel("LevelSelection");
    }
}
