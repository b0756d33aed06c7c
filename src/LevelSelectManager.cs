/*
 * Shows a 5-by-2 grid of level buttons with a title image above them. Each level whose PlayerPrefs
 * flag is set gets its completed image, and clicking a button loads that level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelSelectManager : MonoBehaviour
{
    public List<Texture2D> ImageList;
    public GUISkin Skin;
    private bool[] completedLevels;

    public virtual void Start() => this.LoadSettings();

    public virtual void LoadSettings()
    {
        this.completedLevels = new bool[10];
        for (int index = 1; index <= 10; ++index)
        {
            this.completedLevels[index - 1] = PlayerPrefs.GetInt("Level" + index) == 1;
        }
    }

    public virtual void OnGUI()
    {
        if (Input.GetKeyDown(KeyCode.R))
            PlayerPrefs.DeleteAll();
        GUI.skin = this.Skin;
        int width = Screen.width / 8;
        int spacing = 10;
        // Centres two rows plus a title 0.6 widths tall. On an 800-by-600 screen, width is 100 and
        // top is 300 - 140 + 10 + 60 = 230.
        int top = (int) (Screen.height / 2 - (2f * width + 2f * spacing + 0.6f * width) / 2f + spacing + 0.6f * width);
        for (int index = 0; index < 10; ++index)
        {
            // ImageList entries 0 to 9 are the normal images, 10 to 19 the completed ones, and
            // entry 20 is the title.
            if (GUI.Button(new Rect(Screen.width / 2 - width / 2 - 2 * (width + spacing) + (width + spacing) * (index % 5), top + index / 5 * (width + spacing), width, width), this.ImageList[index + (!this.completedLevels[index] ? 0 : 10)], GUI.skin.GetStyle("Invisible")))
                Application.LoadLevel("Level" + (index + 1));
        }
        GUI.DrawTexture(new Rect(Screen.width / 2 - width / 2 - 2 * (width + spacing), top - spacing - 0.6f * width, width * 2 + spacing, width * 0.6f), this.ImageList[20]);
    }
}
