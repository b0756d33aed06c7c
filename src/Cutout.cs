/*
 * Fades a finish marker's material in or out through _Cutoff, and ends the level once enough
 * players have stayed on it for more than a second. PlayerController updates the shared static
 * counter and shouldShow when it enters and leaves the trigger.
 */
using System;
using UnityEngine;

[Serializable]
public class Cutout : MonoBehaviour
{
    public bool shouldShow = true;
    public float Speed = 2f;
    public int requiredPlayers = 1;
    [NonSerialized]
    public static int playersFinished;
    private float amount;
    [NonSerialized]
    public static float lastTime;

    public virtual void Awake() => Cutout.playersFinished = 0;

    public virtual void Update()
    {
        this.amount = Mathf.MoveTowards(this.amount, this.shouldShow ? 0f : 1f, Time.deltaTime * this.Speed);
        // An amount of 0.5 gives a cutoff of 0.4, and any amount up to 0.1 gives 0.
        this.renderer.material.SetFloat("_Cutoff", Mathf.Clamp01(this.amount - 0.1f));
        if (Cutout.playersFinished != this.requiredPlayers || Time.time <= Cutout.lastTime + 1f || this.shouldShow)
            return;
        Cutout.playersFinished = 0;
        GameManager.Instance().FinishedLevel();
    }

    public virtual void SetLastTime(float i) => Cutout.lastTime = i;
}
