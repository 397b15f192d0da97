/*
 * Each LateUpdate places the camera at a fixed world offset from the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    public Transform target;
    private readonly Vector3 offset = new Vector3(0f, 3.8f, -10f);

    void LateUpdate() {
        transform.position = target.position + offset;
    }
}
