/*
 * Simulates a car on wheel colliders. Update reads the input axes, handles respawns and drives the
 * fuel HUD. FixedUpdate measures speed in km/h, simulates engine RPM from the powered wheels and
 * the gear multiplier, and applies motor, brake and steering to each wheel. It also shifts among
 * five forward gears and reverse, steadies the body in the air, and adds yaw torque and downforce.
 * Fuel drains in proportion to RPM; at empty the throttle is cut and, once the car is stopped,
 * GameManager.GameOver starts. Trigger pickups go to GameManager for road sections, coins and
 * time, or refill the tank.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarController : MonoBehaviour
{
    /// <summary>
    /// Speed is measured in km/h below, so this value and every gear end speed derived from it are
    /// in km/h.
    /// </summary>
    public float maxSpeed = 240;
    public float brakeTorque = 2000;
    public float downForce = 25;

    public float maxSteerAngle = 40;
    public float minSteerAngle = 10;
    /// <summary>
    /// Speed in km/h at which the steer angle reaches minSteerAngle; below it the angle blends
    /// linearly from maxSteerAngle.
    /// </summary>
    public float minSteerAngleAtSpeed = 120;

    public AnimationCurve engineTorqueCurve = new AnimationCurve();
    public float minEngineRPM = 800;
    public float maxEngineRPM = 7000;
    /// <summary>
    /// Used as the lerp factor by which raw RPM chases its target each physics step, so higher
    /// values respond faster.
    /// </summary>
    [Range(0.020f, 0.4f)]
    public float engineInertia = 0.15f;

    private int direction = 1;  // 1 = forward, -1 = backward
    private float throttleInput = 0;
    private float brakeInput = 0;
    private float clutchInput = 0;
    private float hInput = 0;
    private float steerInput = 0;
    private float speed = 0;
    private float steerAngle = 0;
    private float engineRPM = 0;
    private float engineRPMRaw = 0;
    private float gearShiftUpRPM = 0; // RPM needed to shift to next gear
    private float gearShiftDownRPM = 0; // RPM below which to shift to the previous gear
    private int currentGear = 0;
    /// <summary>
    /// Fuel as a fraction where 1 is full; a Fuel pickup sets it back to 1, and the HUD fill and
    /// colour read it every frame.
    /// </summary>
    private float tankLevel = 1;
    /// <summary>
    /// Tank fraction used per RPM per second; at 7000 RPM that is 0.007 per second, so a full tank
    /// lasts about 143 s.
    /// </summary>
    public float fuelConsumption = 1e-06f;
    /// <summary>
    /// Index 0 to 4; each entry pairs the multiplier applied to torque and engine RPM with the
    /// speed in km/h above which an upshift is allowed.
    /// </summary>
    private (float torque, float endSpeed)[] gears = new (float, float)[5];
    private bool isGrounded = true;
    /// <summary>
    /// Seconds spent nearly stopped while stuck; reaching 3 triggers a respawn.
    /// </summary>
    private float inactiveTime;

    private Rigidbody rb;

    [HideInInspector]
    public WheelController[] wheels;
    public GameManager gameManager;
    public Transform COM;
    public Image fuelmask;
    public AudioSource tankwarning;
    public AudioSource gameover;
    public Image TankColor;


    //----------------------
    // std methods
    //----------------------
    void Start() {
        // The wheels array filled here is iterated by Engine, Apply and the ground checks, and
        // GameManager also reads it to change friction.
        rb = GetComponent<Rigidbody>();
        wheels = GetComponentsInChildren<WheelController>();

        // Starting at idle gives the first Engine lerp a valid value to move from.
        engineRPM = engineRPMRaw = minEngineRPM;

        // With the default 7000 maximum, an upshift needs 6500 RPM and a downshift needs 3500 or
        // less.
        gearShiftUpRPM = maxEngineRPM - 500;
        gearShiftDownRPM = maxEngineRPM * 0.5f;

        // Torque, Speed
        gears[0] = (13.660f, maxSpeed * 0.15f);
        // With maxSpeed 240, the end speeds are 36, 72, 108, 144 and 180 km/h.
        gears[1] = (8.140f, maxSpeed * 0.3f);
        gears[2] = (5.360f, maxSpeed * 0.45f);
        gears[3] = (3.940f, maxSpeed * 0.6f);
        gears[4] = (3.230f, maxSpeed * 0.75f);
    }

    void Update() {
        throttleInput = Input.GetAxis("Up");
        brakeInput = Input.GetAxis("Down");
        hInput = Input.GetAxis("Horizontal");

        // respawn manually
        if (Input.GetKeyDown(KeyCode.R) || transform.position.y < -30)
        {
            // Pressing R or falling below y -30 respawns at once and skips the idle check for this
            // frame.
            Respawn();
        }
        else if (rb.velocity.magnitude < 0.1f && (Input.GetAxis("Vertical") != 0 || !isGrounded))
        {
            // Counts time while almost stopped but pressing the Vertical axis or with a wheel off
            // the ground; any other frame resets the count.
            inactiveTime += Time.deltaTime;
            if (inactiveTime >= 3)
            {
                Respawn();
            }
        } else
        {
            inactiveTime = 0;
        }

        Inputs();
        fuelmask.fillAmount = tankLevel;

        // Below 20% the tank icon turns red and the warning plays, restarted only after it has
        // finished.
        if (tankLevel >= 0.2f)
        {
            TankColor.color = Color.green;
        }
        else
        {
            TankColor.color = Color.red;
            if (!tankwarning.isPlaying)
            {
                tankwarning.Play();
            }
        }
    }

    void FixedUpdate() {

        // Velocity in m/s times 3.6 gives km/h, the unit of maxSpeed, the gear end speeds and
        // minSteerAngleAtSpeed.
        speed = rb.velocity.magnitude * 3.6f;
        // COM's localPosition is taken as the body's local centre of mass, which only matches when
        // COM is a direct child of the car.
        rb.centerOfMass = COM.localPosition;

        // Engine runs before Apply so the motor torque uses this step's RPM.
        Engine(); // simulate engine RPM

        // Mathf.Lerp clamps t, so the angle is 40 at 0 km/h, 25 at 60 km/h and 10 at 120 km/h or
        // more.
        steerAngle = Mathf.Lerp(maxSteerAngle, minSteerAngle, (speed / minSteerAngleAtSpeed)); // apply max steer angle at low speed and min steer angle at high speed

        Apply(); // apply all the changes in inputs

        // slowly reset clutch input to 0
        clutchInput = Mathf.Lerp(clutchInput, 0, Time.fixedDeltaTime * 20);

        // Gears change only while moving forward; in reverse, currentGear keeps its value.
        if (direction == 1)
        {
            // For example, in gear 0 at 40 km/h (past 36) and 6600 RPM, gear 1 is selected.
            if (currentGear < 4 && speed >= gears[currentGear].endSpeed && engineRPM >= gearShiftUpRPM)
            {
                ChangeGear(currentGear + 1); // upshift
            } 
            else if (currentGear > 0 && speed < gears[currentGear-1].endSpeed && engineRPM <= gearShiftDownRPM) { 
                // For example, in gear 2 at 60 km/h (below gear 1's 72) and 3400 RPM, the car
                // drops to gear 1.
                ChangeGear(currentGear - 1); // downshift
            }
        }

        // isGrounded needs every wheel on the ground, while IsAirborne needs none to be, so there
        // is a state where both are false.
        CheckGrounded();
        // Stabilizing runs only when all wheels are off the ground and the car is higher than 1.2.
        if (IsAirborne() && transform.position.y > 1.2f) {
            StabilizeRotation();
        }

        //Fuel check

        tankLevel = tankLevel - engineRPM * fuelConsumption * Time.deltaTime;

        if (isGrounded)
        {
            // add yaw torque while grounded, helps the car turn and drift
            var torqueFactor = 2.5f;
            // The yaw acceleration scales with raw horizontal input and its sign flips with
            // direction when reversing.
            rb.AddRelativeTorque(hInput * direction * Mathf.Lerp(torqueFactor, torqueFactor, speed * 0.005f) * Vector3.up, ForceMode.Acceleration);
        }

        Vector3 down = -transform.up;
        // Downforce grows with forward local speed in m/s, clamped to 0–300, so reversing adds
        // none; at 20 m/s and downForce 25 it is 500 N along the car's down axis at the centre of
        // mass.
        rb.AddForceAtPosition ( downForce * Mathf.Clamp ( transform.InverseTransformDirection ( rb.velocity ).z, 0, 300 ) * down, (COM.transform.position ), ForceMode.Force );
    }

    //----------------------
    // inputs
    //----------------------
    void Inputs() {

        // The rate is Lerp(10, 5, steerAngle/maxSteerAngle): 5 per second at low speed where the
        // angle is 40, and 8.75 at high speed where it is 10.
        steerInput = Mathf.MoveTowards(steerInput, hInput, Time.deltaTime * Mathf.Lerp(10, 5, steerAngle / maxSteerAngle));

        // if input direction is backward, swap

        if (direction == -1) {
            (brakeInput, throttleInput) = (throttleInput, brakeInput);
        }

        // An empty tank cuts the throttle; once the car has nearly stopped, the game-over
        // coroutine and sound start.
        if (tankLevel <= 0)
        {
            throttleInput = 0;
            if(rb.velocity.magnitude < 0.1f)
            {
                StartCoroutine(gameManager.GameOver("Tank leer."));
                gameover.Play();
            }
        }
        // move forward until we stop, then start going backward
        else if (direction != -1 && brakeInput > .9f && transform.InverseTransformDirection(rb.velocity).z < 1)
        {
            // Holding the brake above 0.9 while forward local speed is under 1 m/s switches to
            // reverse.
            ChangeGear(-1);
        }
        // stop going backward once we reach a certain velocity
        else if (direction == -1 && throttleInput < .1f && transform.InverseTransformDirection(rb.velocity).z > -1) {
            // In reverse the axes are already swapped, so this checks the Down axis; releasing it
            // while backward speed is under 1 m/s returns to forward gear 0.
            ChangeGear(0);
        }
    }

    //----------------------
    // engine
    //----------------------
    void Engine() {
        float wheelRPM = 0;

        // calculate simulated engine RPM based on wheel RPM, adjust with gear
        foreach (WheelController w in wheels)
        {
            if (w.canPower)
            {
                wheelRPM = Mathf.Abs(w.WheelCollider.rpm) + Mathf.Abs(w.WheelCollider.rpm);
            }
        }

        // The target blends idle toward max+500 by clutch times throttle, plus half the wheel RPM
        // times the gear multiplier as the clutch engages. With no clutch, gear 0 (13.66) and
        // wheelRPM 500, the target is 800 + 3415 = 4215.
        engineRPMRaw = Mathf.Lerp(engineRPMRaw, Mathf.Lerp(minEngineRPM, maxEngineRPM + 500, clutchInput * throttleInput) + wheelRPM * 0.5f * gears[currentGear].torque * (1 - clutchInput),
            (clutchInput * 0.2f * engineInertia + engineInertia) * Mathf.Lerp(1, Mathf.Clamp(clutchInput, 0.75f, 1), engineRPM / maxEngineRPM) * 0.75f);
        // Raw RPM stays between idle and 500 above max, so the shift thresholds can always be
        // reached.
        engineRPMRaw = Mathf.Clamp(engineRPMRaw, minEngineRPM, maxEngineRPM + 500);
        // At a 0.02 s step with no clutch, the factor is 0.02 × 25 = 0.5, so half the gap closes
        // each step.
        engineRPM = Mathf.Lerp(engineRPM, engineRPMRaw, Time.fixedDeltaTime * Mathf.Clamp(1 - clutchInput, 0.25f, 1) * 25);
    }

    //----------------------
    // applying control
    //----------------------
    void Apply()
    {
        // Both start at zero so released inputs clear wheel torque on this step.
        float appliedBrakeTorque = 0;
        float appliedMotorTorque = 0;

        if (brakeInput > 0)
        {
            appliedBrakeTorque = brakeInput * brakeTorque;
        }

        if (throttleInput > 0)
        {
            // Lower gears have larger multipliers, so they give more torque at the same RPM and
            // throttle; direction makes it negative in reverse.
            appliedMotorTorque = direction * (1 - clutchInput) * throttleInput * engineTorqueCurve.Evaluate(engineRPM) * gears[currentGear].torque * 0.5f;
        }

        foreach (WheelController w in wheels)
        {
            w.WheelCollider.brakeTorque = appliedBrakeTorque;
            if (w.canPower)
            {
                // Torques of magnitude 1 or less are sent as zero.
                w.WheelCollider.motorTorque = (Mathf.Abs(appliedMotorTorque) > 1f ? appliedMotorTorque : 0);
            }

            if (w.canSteer)
            {
                // apply a different steer factor for each steering direction
                if (steerInput > 0)
                {
                    // Positive steer turns right, where the right wheel (local x ≥ 0) gets 1.15
                    // and the left gets 0.92, so the inner wheel turns more; the branch below
                    // swaps the factors for left turns.
                    w.WheelCollider.steerAngle = steerAngle * steerInput * (w.transform.localPosition.x < 0 ? 0.9210696f : 1.152992f);
                } else if (steerInput < 0)
                {
                    w.WheelCollider.steerAngle = steerAngle * steerInput * (w.transform.localPosition.x < 0 ? 1.152992f : 0.9210696f);
                } else
                {
                    // With zero input the steered wheels are centred.
                    w.WheelCollider.steerAngle = 0;
                }
            }
        }
    }

    void ChangeGear(int gear) {
        /* A negative gear selects reverse,
         * 0-4 select a forward gear.
         */

        if (gear < 0)
        {
            // Reverse leaves currentGear alone, so Engine and Apply keep that gear's multiplier
            // while backing up.
            direction = -1;
        }
        else
        {
            direction = 1;
            currentGear = gear;
        }
    }

    void CheckGrounded()
    {
        // Starts true and clears at the first wheel found off the ground.
        isGrounded = true;
        foreach (WheelController w in wheels) {
            if (!w.WheelCollider.isGrounded) {
                isGrounded = false;
                break;
            } 
        }
    }

    /// <summary>
    /// Returns false as soon as any wheel touches the ground.
    /// </summary>
    bool IsAirborne() {
        foreach ( WheelController w in wheels ){
            if ( w.WheelCollider.isGrounded ){
                return false;
            }
        }
        return true;
    }

    void StabilizeRotation()
    {
        // un-roll 
        var un_roll = rb.angularVelocity;
        // Lerping by deltaTime removes that fraction of roll and pitch spin each step, for example
        // 2% at 0.02 s.
        un_roll.x = Mathf.Lerp(un_roll.x, 0, Time.deltaTime);
        un_roll.z = Mathf.Lerp(un_roll.z, 0, Time.deltaTime);

        rb.angularVelocity = un_roll;

        // re-align heading with move direction
        var target_rotation = Quaternion.Euler(0, rb.rotation.eulerAngles.y, 0);
        // Turns toward upright while keeping the current yaw, by the same small fraction each
        // step.
        rb.rotation = Quaternion.Slerp(rb.rotation, target_rotation, Time.deltaTime);
    }

    void Respawn()
    {
        rb.velocity = rb.angularVelocity = Vector3.zero;
        // The car respawns at x 0 and height 3, at the z the road spawner gives for its section
        // start, facing world forward.
        transform.SetPositionAndRotation(new Vector3(0, 3, gameManager.roadSpawner.GetSectionStartPosition()), Quaternion.identity);
        // Pushes the new pose to physics at once so the next contacts don't use the old position.
        Physics.SyncTransforms();

        inactiveTime = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        // Each trigger object is destroyed on contact, so it counts only once.
        if (other.CompareTag("SpawnTrigger"))
        {
            Destroy(other.gameObject);
            gameManager.RoadTriggerEntered();
        }
        else if (other.CompareTag("Coin"))
        {
            Destroy(other.gameObject);
            // Increments the shared counter and stores the new total under "Coins", which
            // GameManager reads back on Start.
            PlayerPrefs.SetInt("Coins", ++gameManager.coins);
        }
        else if (other.CompareTag("TimeBonus"))
        {
            Destroy(other.gameObject);
            // A time bonus adds 10 s to the running countdown.
            gameManager.timer += 10;
        }

        else if(other.CompareTag("Fuel"))
        {
            tankLevel = 1;
            Destroy(other.gameObject);

        }
    }
}
