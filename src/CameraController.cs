/*
 * Keeps a camera rig at a fixed offset from its target and turns the camera's parent pivot toward
 * the target. If there is no target, it takes the GAMEMANAGER's player and starts following on the
 * next frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    Camera gameCamera;
    Transform camPivot;
    public Vector3 offset;

    void Awake()
    {
        gameCamera = GetComponentInChildren<Camera>();
        camPivot = gameCamera.transform.parent;
    }

    /// <summary>
    /// LateUpdate runs after the frame's movement scripts, so the rig uses the target's final
    /// position for the frame.
    /// </summary>
    void LateUpdate()
    {
        if (target)
        {
            camPivot.LookAt(target, Vector3.up);
            transform.localPosition = target.localPosition + offset;
        }
        else
        {
            if (GAMEMANAGER.access.player)
            {
                target = GAMEMANAGER.access.player.transform;
            }
        }  
    }
}
