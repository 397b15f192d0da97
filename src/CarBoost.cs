/*
 * Gives the Rigidbody a forward kick when the boost key is pressed, then blocks further boosts
 * until the cooldown counts back down to zero.
 */
using UnityEngine;

public class CarBoost : MonoBehaviour
{
    public float boostForce = 5000f;
    public float boostCooldown = 5f;
    public KeyCode boostKey = KeyCode.Space;

    private Rigidbody rb;
    private bool isBoosting = false;
    private float cooldownTimer = 0f;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        // GetKeyDown fires once per press, and the timer must be at or below zero, so with a 5 s
        // cooldown the next boost comes about 5 s later.
        if (Input.GetKeyDown(boostKey) && cooldownTimer <= 0)
        {
            Boost();
        }

        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
        }
    }

    void Boost()
    {
        // ForceMode.Acceleration ignores mass, so the kick is the same whatever the car weighs.
        rb.AddForce(transform.forward * boostForce, ForceMode.Acceleration);
        cooldownTimer = boostCooldown;
        isBoosting = true;
    }
}
