/*
 * Sets the orthographic size to half the screen height in units, so 480 pixels at 16 per unit
 * gives 15.
 */
using System;
using UnityEngine;

[Serializable]
public class PixelPerfectCamera : MonoBehaviour
{
    public int howManyPixelsIsOneUnit = 16;

    public virtual void Awake() => this.Update();

    public virtual void Update() => this.camera.orthographicSize = (float) Screen.height / ((float) this.howManyPixelsIsOneUnit * 2f);
}
