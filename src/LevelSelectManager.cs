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
            bool[] completedLevels = this.completedLevels;
            int num1 = index - 1;
            int num2 = PlayerPrefs.GetInt("Level" + index) == 1 ? 1 : 0;
            completedLevels[num1] = num2 != 0;
        }
    }

    public virtual void OnGUI()
    {
        if (Input.GetKeyDown(KeyCode.R))
            PlayerPrefs.DeleteAll();
        GUI.skin = this.Skin;
        int width = Screen.width / 8;
        int num1 = 10;
        int num2 = (int) ((float) (Screen.height / 2) - (2f * (float) width + 2f * (float) num1 + 0.6f * (float) width) / 2f + (float) num1 + 0.6f * (float) width);
        for (int index = 0; index < 10; ++index)
        {
            if (GUI.Button(new Rect((float) (Screen.width / 2 - width / 2 - 2 * (width + num1) + (width + num1) * (index % 5)), (float) (num2 + index / 5 * (width + num1)), (float) width, (float) width), (Texture) this.ImageList[index + (!this.completedLevels[index] ? 0 : 10)], GUI.skin.GetStyle("Invisible")))
                Application.LoadLevel("Level" + (index + 1));
        }
        GUI.DrawTexture(new Rect((float) (Screen.width / 2 - width / 2 - 2 * (width + num1)), (float) num2 - (float) num1 - 0.6f * (float) width, (float) (width * 2 + num1), (float) width * 0.6f), (Texture) this.ImageList[20]);
    }
}
