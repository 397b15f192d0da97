using UnityEngine;

public class SnowmanCollision : MonoBehaviour
{
    private Rigidbody[] rigidbodies;

    /// <summary>
    /// Parts stay kinematic so the snowman stands still until the player hits it. Then every part
    /// falls under physics at once and is never frozen again.
    /// </summary>
    void Start()
    {
        // Get all Rigidbody components in the snowman and its children
        rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.isKinematic = true;  // Disable physics simulation
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))  // Assuming the player has the tag "Player"
        {
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.isKinematic = false;  // Enable physics simulation
            }
        }
    }
}
