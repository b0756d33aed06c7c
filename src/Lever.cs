/*
 * A two-position lever that eases its stick to 0 or 90 degrees, and enables ToggleObject only
 * while Toggle equals ObjectEnabledWhen.
 */
using System;
using UnityEngine;

[Serializable]
public class Lever : MonoBehaviour
{
    public GameObject ToggleObject;
    public int Toggle = 1;
    public int ObjectEnabledWhen = -1;
    public Transform Stick;
    public float RotSpeed = 5f;

    public virtual void Start() => this.UpdateLever();

    public virtual void UpdateLever() => this.ToggleObject.SetActive(this.Toggle == this.ObjectEnabledWhen);

    public virtual void Update()
    {
        float num = Mathf.LerpAngle(this.Stick.localEulerAngles.z, this.Toggle != 1 ? 90f : 0.0f, Time.deltaTime * this.RotSpeed);
        Vector3 localEulerAngles = this.Stick.localEulerAngles;
        localEulerAngles.z = num;
        this.Stick.localEulerAngles = localEulerAngles;
    }

    public virtual void ToggleLever(Vector3 pos)
    {
        // The lever flips only when touched from the side it matches: a player on the right gives
        // 1, which turns Toggle 1 into -1 but leaves -1 alone.
        int num = pos.x <= this.transform.position.x ? -1 : 1;
        if (num == this.Toggle)
            this.Toggle = this.Toggle != -1 ? -1 : 1;
        this.UpdateLever();
    }
}
