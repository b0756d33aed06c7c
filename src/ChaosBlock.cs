/*
 * Moves, snaps or spins a block depending on whether the player is inside a box around the block's
 * starting position. Start reads the saved ChaosLevel from GameManager to decide whether the block
 * is chaotic, and turns OffsetAmount into a world-space target. Update then recomputes a toggle
 * every frame, flipping it for non-chaotic or inversed blocks, and drives position and rotation
 * from that toggle.
 */
using System;
using UnityEngine;

[Serializable]
public class ChaosBlock : MonoBehaviour
{
    public float MinimumChaos = 90f;
    public Vector2 MaximumTriggerDistance = new Vector2(2f, 2f);
    public bool ShouldMove;
    public Vector3 OffsetAmount;
    public float MoveSpeed = 10f;
    public bool ShouldRotate;
    public float RotateSpeed = 10f;
    public bool ShouldAppear;
    public bool isChaotic = true;
    private bool isToggled;
    public bool ShouldRayCheck;
    public bool isInversed;
    private Vector3 defaultPosition;
    private Transform player;

    public virtual void Start()
    {
        this.player = GameObject.FindWithTag("Player").transform;
        // A block is chaotic only when ChaosLevel strictly exceeds MinimumChaos, so the defaults
        // of 100 and 90 leave it chaotic.
        if (!(GameManager.Instance().ChaosLevel > this.MinimumChaos))
            this.isChaotic = false;
        this.defaultPosition = base.transform.position;
        // From here on OffsetAmount is an absolute position: a start of (5,1,0) with an offset of
        // (0,3,0) gives a target of (5,4,0).
        this.OffsetAmount = base.transform.position + this.OffsetAmount;
        if (!this.ShouldMove)
            return;
        if (this.isChaotic && !this.isInversed)
            return;
        base.transform.position = this.OffsetAmount;
    }

    public virtual void Update()
    {
        // The area is measured from defaultPosition rather than the current position, so a moving
        // block does not carry its area along with it. The bounds are strict, so a player exactly
        // 2 units away is outside.
        this.isToggled = Mathf.Abs(this.player.position.x - this.defaultPosition.x) < this.MaximumTriggerDistance.x
            && Mathf.Abs(this.player.position.y - this.defaultPosition.y) < this.MaximumTriggerDistance.y;
        if (this.ShouldRayCheck && Physics.Linecast(this.defaultPosition, this.player.position))
            this.isToggled = false;
        // Non-chaotic blocks act the other way round: away from the player they sit at the target,
        // and near the player they go home. isInversed flips the result once more.
        if (!this.isChaotic)
            this.isToggled = !this.isToggled;
        if (this.isInversed)
            this.isToggled = !this.isToggled;
        if (this.ShouldMove)
            base.transform.position = Vector3.MoveTowards(base.transform.position, !this.isToggled ? this.defaultPosition : this.OffsetAmount, Time.deltaTime * this.MoveSpeed);
        if (this.ShouldAppear)
            base.transform.position = !this.isToggled ? this.defaultPosition : this.OffsetAmount;
        if (!this.ShouldRotate)
            return;
        if (this.isToggled)
        {
            // Turns about the local z axis at RotateSpeed degrees per second.
            base.transform.Rotate(Vector3.forward * this.RotateSpeed, Time.deltaTime * this.RotateSpeed);
        }
        else
        {
            // LerpAngle eases z back to 0 the shorter way round, so 350 degrees rises through 360
            // instead of falling.
            float num = Mathf.LerpAngle(base.transform.localEulerAngles.z, 0.0f, Time.deltaTime * this.RotateSpeed);
            Vector3 localEulerAngles = base.transform.localEulerAngles;
            localEulerAngles.z = num;
            base.transform.localEulerAngles = localEulerAngles;
        }
    }
}
