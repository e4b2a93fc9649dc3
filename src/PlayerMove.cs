/*
 * Moves the player's CharacterController from the input it is given, and checks for ground each
 * frame to control gravity and the dust particles. While the player moves, it plays a chain of
 * hops on the rabbit graphics.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerMove : MonoBehaviour
{
    public float maxSpeed;
    CharacterController character;
    Vector2 input;
    Vector3 movement;
    bool grounded;
    float gravity;
    public LayerMask collidingWith;
    private ParticleSystem.EmissionModule groundDust;
    Transform rabbit;
    bool moving;

    void Awake()
    {
        groundDust = GetComponentInChildren<ParticleSystem>().emission;
        character = GetComponentInChildren<CharacterController>();
        rabbit = transform.Find("GRAPHICS/PIVOT");
        grounded = false;
    }

    void Update()
    {
        if (GAMEMANAGER.access.player.alive)
        {
            GroundCheck();
        }
        else
        {
            moving = false;
            // A dead player has no sphere-cast check, so a capsule overlap from 0.6 to 1.6 units
            // up with radius 0.65 decides whether the player is touching the ground.
            if (Physics.OverlapCapsule(transform.position + transform.up * 0.6f, transform.position + transform.up * 1.6f, 0.65f, collidingWith).Length>0)
            {
                grounded = true;
            }
            else
            {
                grounded = false;
            }
        }
        

        if (grounded)
            groundDust.rateOverDistance = 3;
        else
            groundDust.rateOverDistance = 0;
    }

    public void Move(Vector3 inputMove)
    {
        input = inputMove;
        // The hop chain starts only when moving begins from a stop. StopMoving clears the flag,
        // and Jump then ends the chain after the current hop.
        if (!moving && inputMove.sqrMagnitude > 0)
        {
            moving = true;
            rabbit.DOKill();
            Jump();
        }else
        if(moving && inputMove == Vector3.zero)
        {
            StopMoving();
        }

        // movement is rebuilt from the input on every call, so its y starts at 0. In the air this
        // gives a constant fall of 20 units per second, not an accelerating one. On the ground,
        // -0.01 keeps the controller pressed down.
        movement = inputMove * maxSpeed * Time.deltaTime;
        if (grounded)
        {
            movement.y = -0.01f;
        }
        else
        {
            movement.y += -20f * Time.deltaTime;  
        }
        character.Move(movement);
    }

    void Jump()
    {
        if (moving)
            rabbit.DOLocalJump(Vector3.up, 0.5f, 1, 0.25f).OnComplete(Jump);
    }

    void StopMoving()
    {
        moving = false;
    }

    void GroundCheck()
    {
        RaycastHit hit;
        // A sphere of radius 0.4 is cast from 1 unit above the feet and travels 1.1 units down. It
        // reaches about 0.1 below the feet.
        grounded = Physics.SphereCast(transform.position + Vector3.up, 0.4f, Vector3.down, out hit, 1.1f, collidingWith);
    }

    public void Die()
    {
        character.enabled = false;
    }
}
