/*
 * Moves the player through a CharacterController each frame, handling horizontal input, jumping,
 * ladders, gravity and ledge pushes. Its trigger callbacks react to ladders, spikes, finish
 * markers and levers. Finish triggers update the shared Cutout counter, and spikes reload the
 * scene through GameManager.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerController : MonoBehaviour
{
    public float Speed = 2f;
    public float JumpStrength = 10f;
    public float Gravity = 20f;
    public bool canMove = true;
    public LayerMask layerMask;
    public LayerMask layerMask2;
    public bool isMirrored;
    private int numberOfLaddersTouching;
    private Vector3 move;
    private CharacterController controller;

    public virtual void Start() => this.controller = this.GetComponent<CharacterController>();

    public virtual void Update()
    {
        Vector3 position = this.transform.position;
        // Keeps the player on the z = 0 plane.
        position.z = 0.0f;
        this.transform.position = position;
        if (this.canMove)
            this.move.x = Input.GetAxisRaw("Horizontal") * this.Speed * (!this.isMirrored ? 1f : -1f);
        else
            this.move.x += (float) (0.0 - (double) this.move.x) * this.Speed * Time.deltaTime;
        if (this.controller.isGrounded)
        {
            RaycastHit hitInfo = new RaycastHit();
            // Grounded with nothing found directly below means the player stands on an edge. A ray
            // from low on the body decides the push: left when something is to the right,
            // otherwise right.
            if (!Physics.SphereCast(this.transform.position, 0.2f, -this.transform.up, out hitInfo, 0.51f, (int) this.layerMask))
            {
                if (Physics.Raycast(this.transform.position - this.transform.up / 1.7f, this.transform.right, 0.51f, (int) this.layerMask))
                    this.move.x = -this.Speed;
                else
                    this.move.x = this.Speed;
            }
            else
                this.move.y = 0.0f;
        }
        if (Physics.Raycast(this.transform.position, this.transform.up, 0.51f, (int) this.layerMask) && (double) this.move.y > 0.0)
            this.move.y = 0.0f;
        if (this.canMove)
        {
            if (Input.GetKeyDown(KeyCode.Space) && this.controller.isGrounded)
                this.move.y = this.JumpStrength;
            // While any ladder is touched, vertical input overrides jumping. The counter covers
            // standing in overlapping ladders.
            if (this.numberOfLaddersTouching > 0 && (double) Input.GetAxisRaw("Vertical") != 0.0)
                this.move.y = Input.GetAxisRaw("Vertical") * this.Speed;
        }
        // Gravity applies every frame, even after move.y was zeroed, so a grounded player still
        // moves down slightly.
        this.move.y -= this.Gravity * Time.deltaTime;
        this.controller.Move(this.move * Time.deltaTime);
    }

    public virtual void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Ladder"))
            ++this.numberOfLaddersTouching;
        if (c.CompareTag("Spikes"))
        {
            GameManager.Instance().PlayAudio("Death");
            GameManager.Instance().Reset();
        }
        if (c.CompareTag("Finish"))
        {
            // Counts the player in, stamps the time and hides the marker, so Cutout waits a second
            // before finishing. OnTriggerExit undoes the counter and the visibility.
            ++Cutout.playersFinished;
            c.gameObject.GetComponent<Cutout>().SetLastTime(Time.time);
            c.gameObject.GetComponent<Cutout>().shouldShow = false;
        }
        if (!c.CompareTag("Lever"))
            return;
        c.gameObject.GetComponent<Lever>().ToggleLever(this.transform.position);
    }

    public virtual void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Ladder"))
            --this.numberOfLaddersTouching;
        if (!c.CompareTag("Finish"))
            return;
        --Cutout.playersFinished;
        c.gameObject.GetComponent<Cutout>().shouldShow = true;
    }
}
