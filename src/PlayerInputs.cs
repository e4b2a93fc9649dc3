/*
 * Reads input for player 0 each frame. It passes the movement to PlayerMove.Move and writes the
 * raw aim axes into PlayerShoot.shootDirection. While the player is dead, it zeroes both and does
 * not call Move.
 */
using UnityEngine;

public class PlayerInputs : MonoBehaviour
{
    PlayerScript playerScript;
    PlayerMove playerMove;
    PlayerShoot playerShoot;
    Vector3 inputMove;

    Rewired.Player player;

    void Awake()
    {
        player = Rewired.ReInput.players.GetPlayer(0);
        playerScript = GetComponent<PlayerScript>();
        playerMove = GetComponent<PlayerMove>();
        playerShoot = GetComponentInChildren<PlayerShoot>();
    }
	
	void Update ()
    {
        if (!playerScript.alive)
        {
            inputMove = playerShoot.shootDirection = Vector3.zero;
            return;
        }
        inputMove.x = player.GetAxis("MoveHorizontal");
        inputMove.z = player.GetAxis("MoveVertical");
        inputMove.y = 0;
        // Vectors longer than 1 are normalised, so pressing fully diagonally (1, 1) gives about
        // 0.707 on each axis instead of a speed 1.41 times higher.
        if (inputMove.sqrMagnitude > 1)
        {
            inputMove.Normalize();
        }
        playerMove.Move(inputMove);
        playerShoot.shootDirection.x = player.GetAxisRaw("ShootDirHorizontal");
        playerShoot.shootDirection.z = player.GetAxisRaw("ShootDirVertical");
        playerShoot.shootDirection.y = 0;
	}
}
