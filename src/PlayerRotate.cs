/*
 * Turns the player toward the direction it actually moved this frame, and leans a pivot forward in
 * proportion to its speed. Both only happen while the player is alive.
 */
using UnityEngine;

public class PlayerRotate : MonoBehaviour
{
    Vector3 lastPos;
    Vector3 movement;
    Transform leanPivot, player;
    float moveAmount;
    PlayerMove playerMove;

    void Awake()
    {
        player = transform.parent.parent;
        leanPivot = transform.GetChild(0);
        playerMove = GetComponentInParent<PlayerMove>();
        lastPos = player.position;
    }

    void Update()
    {
        if (GAMEMANAGER.access.player.alive)
        {
            movement = player.position - lastPos;
            moveAmount = movement.magnitude;
            // The turn happens only when the player moves faster than 0.1 units per second, so a
            // standing player keeps its heading. It eases in at a rate of 20 × deltaTime per
            // frame.
            if (moveAmount > 0.1f * Time.deltaTime)
                player.localRotation = Quaternion.Lerp(player.localRotation, Quaternion.LookRotation(movement, Vector3.up), 20 * Time.deltaTime);
            // The forward lean scales with the speed relative to maxSpeed, 20 degrees at full speed.
            leanPivot.localEulerAngles = Vector3.right * (moveAmount * 20 / Time.unscaledDeltaTime / playerMove.maxSpeed);
            // lastPos is not updated while the player is dead, so the first frame after coming
            // back measures the distance from the last live position.
            lastPos = player.position;
        }
    }
}
