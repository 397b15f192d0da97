using UnityEngine;

/// <summary>
/// One on each wheel object. Tells CarController whether the engine drives this wheel and whether
/// it steers.
/// </summary>
public class WheelController : MonoBehaviour
{
    public bool canPower;
    public bool canSteer;

    /// <summary>
    /// The WheelCollider on the same object.
    /// </summary>
    public WheelCollider WheelCollider => GetComponent<WheelCollider>();
}
