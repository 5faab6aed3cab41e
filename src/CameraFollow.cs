/*
 * Eases the camera toward a fixed offset from a target while turning it toward a lagging look
 * point; Update does nothing while no target is set.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] Transform Player;
    [SerializeField] Vector3 Distance;
    [Range(0.001f, 0.05f)]
    [SerializeField] float Sensetive = 0.02f;

    Vector3 targetPoint = Vector3.zero;

    public static CameraFollow Instance { get; private set; }

    public void Awake()
    {
        Instance = this;
    }

	public void Follow(Transform transform)
    {
        Player = transform;
        // Snapping the look point to the new target keeps the camera from sweeping over from the
        // previous one.
        targetPoint = Player.position;
	}

    private void Update()
    {
        if (Player == null) return;
        // The look point catches up five times faster than the position: with Sensetive 0.02 it
        // closes 10% of the gap each frame versus 2% for the camera.
        targetPoint = Vector3.Lerp(targetPoint, Player.position, Sensetive * 5f);
        transform.LookAt(targetPoint);
        transform.position = Vector3.Lerp(transform.position, Player.position + Distance, Sensetive);
    }
}
