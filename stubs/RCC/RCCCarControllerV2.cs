// Stand-in for Realistic Car Controller V2's RCCCarControllerV2: the car's drivetrain. Each physics
// step its gas, brake, handbrake and steering inputs drive the car's Rigidbody (engine pushes it
// forward up to maxspeed, brakes slow it and then reverse it, the wheels hold it sideways and steer
// it round its up axis), it reports its speed in km/h, rights itself when flipped and keeps the
// damage of hard hits until repaired.
using UnityEngine;

/// <summary>
/// Car controller: set gasInput, brakeInput, handbrakeInput (0..1) and steerInput (-1..1); the body
/// is driven in FixedUpdate while the car is on the ground.
/// </summary>
public class RCCCarControllerV2 : MonoBehaviour
{
    // Driving constants of the stand-in (metres and seconds).
    private const float Acceleration = 8f;
    private const float BrakeDeceleration = 12f;
    private const float HandbrakeDeceleration = 20f;
    private const float RollingDeceleration = 0.5f;
    private const float ReverseSpeedRatio = 0.3f;
    private const float SideGrip = 8f;
    private const float HandbrakeSideGrip = 1.5f;
    private const float WheelBase = 2.6f;
    private const float HighSpeedSteerRatio = 0.3f;
    private const float MaxSideAcceleration = 12f;
    private const float GroundDistance = 1.5f;
    private const float ReverseSwitchSpeed = 5f;
    private const float ResetSpeed = 5f;
    private const float ResetDelay = 3f;
    private const float ResetLift = 3f;
    private const float MinimumCollisionForce = 5f;
    private const float MaximumDamage = 0.5f;
    private const float DamageMultiplier = 0.05f;

    public WheelCollider RearLeftWheelCollider;
    public WheelCollider RearRightWheelCollider;

    /// <summary>Centre of mass of the car.</summary>
    public Transform COM;
    /// <summary>The car's body.</summary>
    public GameObject chassis;

    /// <summary>Top speed in km/h.</summary>
    public float maxspeed = 180f;
    /// <summary>Front wheel steering angle in degrees at a standstill (less at speed).</summary>
    public float steerAngle = 40f;

    /// <summary>True when a script sets the inputs.</summary>
    public bool AIController;
    /// <summary>Rights the car after it has lain flipped and still for a few seconds.</summary>
    public bool AutoReset = true;
    /// <summary>Switches to reverse when braking near a standstill, and back on gas.</summary>
    public bool autoReverse = true;
    /// <summary>Hard hits deform the car.</summary>
    public bool useDamage = true;
    /// <summary>Set to undo the damage; cleared when repaired.</summary>
    public bool repairNow;
    /// <summary>In reverse the brake drives backwards and the gas brakes.</summary>
    public bool reversing;
    public bool engineRunning;

    public float gasInput;
    public float brakeInput;
    public float steerInput;
    public float handbrakeInput;

    private Rigidbody rigid;
    private float resetTime;
    /// <summary>Depth of the dents from hard hits, in metres.</summary>
    private float deformation;

    /// <summary>Speed of the body in km/h.</summary>
    public float speed
    {
        get
        {
            Rigidbody body = Body;
            return body ? body.velocity.magnitude * 3.6f : 0f;
        }
    }

    private Rigidbody Body
    {
        get
        {
            if (!rigid)
            {
                rigid = GetComponent<Rigidbody>();
            }
            return rigid;
        }
    }

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        if (rigid && COM)
        {
            rigid.centerOfMass = transform.InverseTransformPoint(COM.position);
        }
        // The engine starts with the car.
        engineRunning = true;
    }

    private void Update()
    {
        if (repairNow)
        {
            Repair();
        }
    }

    private void FixedUpdate()
    {
        Rigidbody body = Body;
        if (!body || body.isKinematic)
        {
            return;
        }
        float dt = Time.fixedDeltaTime;

        if (autoReverse && speed < ReverseSwitchSpeed)
        {
            if (brakeInput > 0.1f && gasInput < 0.1f)
            {
                reversing = true;
            }
            else if (gasInput > 0.1f)
            {
                reversing = false;
            }
        }

        if (AutoReset)
        {
            CheckReset(dt);
        }

        if (!IsGrounded())
        {
            return;
        }

        Vector3 forward = transform.forward;
        Vector3 right = transform.right;
        Vector3 up = transform.up;
        Vector3 velocity = body.velocity;
        float forwardSpeed = Vector3.Dot(velocity, forward);
        float sideSpeed = Vector3.Dot(velocity, right);
        float maxForward = maxspeed / 3.6f;
        float maxBackward = maxForward * ReverseSpeedRatio;

        float gas = Mathf.Clamp01(gasInput);
        float brake = Mathf.Clamp01(brakeInput);
        float handbrake = Mathf.Clamp01(handbrakeInput);
        float throttle = engineRunning ? (reversing ? -brake : gas) : 0f;
        float braking = reversing ? gas : brake;

        // Engine: forward up to maxspeed, or backwards in reverse up to a part of it.
        float newForward = forwardSpeed;
        if (throttle > 0f && newForward < maxForward)
        {
            newForward = Mathf.Min(newForward + throttle * Acceleration * dt, maxForward);
        }
        else if (throttle < 0f && newForward > -maxBackward)
        {
            newForward = Mathf.Max(newForward + throttle * Acceleration * dt, -maxBackward);
        }

        // Brakes, handbrake and rolling resistance slow it toward a standstill.
        float slowing = braking * BrakeDeceleration + handbrake * HandbrakeDeceleration + (Mathf.Abs(throttle) < 0.01f ? RollingDeceleration : 0f);
        newForward = Mathf.MoveTowards(newForward, 0f, slowing * dt);

        // The tyres hold it sideways; a pulled handbrake lets the rear slide.
        float grip = Mathf.Lerp(SideGrip, HandbrakeSideGrip, handbrake);
        float newSide = sideSpeed * Mathf.Max(0f, 1f - grip * dt);

        body.velocity = velocity + forward * (newForward - forwardSpeed) + right * (newSide - sideSpeed);

        // Steering turns it round its up axis as a car on its wheels turns: in proportion to its
        // speed, with less angle at high speed and no more turn than the tyres can hold.
        float speedRatio = Mathf.Clamp01(Mathf.Abs(newForward) / Mathf.Max(maxForward, 0.01f));
        float angle = Mathf.Clamp(steerInput, -1f, 1f) * steerAngle * Mathf.Lerp(1f, HighSpeedSteerRatio, speedRatio);
        float yawRate = newForward * Mathf.Tan(angle * Mathf.Deg2Rad) / WheelBase;
        float yawLimit = MaxSideAcceleration / Mathf.Max(Mathf.Abs(newForward), 0.1f);
        yawRate = Mathf.Clamp(yawRate, -yawLimit, yawLimit);

        Vector3 angular = body.angularVelocity;
        body.angularVelocity = angular + up * (yawRate - Vector3.Dot(angular, up));
    }

    /// <summary>On the ground when something solid that is not this car lies just below it.</summary>
    private bool IsGrounded()
    {
        Vector3 origin = COM ? COM.position : transform.position;
        RaycastHit[] hits = Physics.RaycastAll(new Ray(origin, -transform.up), GroundDistance, Physics.DefaultRaycastLayers);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider && !hit.collider.isTrigger && hit.collider.attachedRigidbody != rigid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Puts the car back on its wheels, a little above where it lay, after ResetDelay.</summary>
    private void CheckReset(float dt)
    {
        if (Vector3.Dot(transform.up, Vector3.up) < 0.3f && speed < ResetSpeed)
        {
            resetTime += dt;
        }
        else
        {
            resetTime = 0f;
        }
        if (resetTime <= ResetDelay)
        {
            return;
        }
        resetTime = 0f;
        transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
        transform.position += Vector3.up * ResetLift;
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!useDamage)
        {
            return;
        }
        float impact = collision.relativeVelocity.magnitude;
        if (impact < MinimumCollisionForce)
        {
            return;
        }
        deformation = Mathf.Min(deformation + (impact - MinimumCollisionForce) * DamageMultiplier, MaximumDamage);
    }

    /// <summary>Undoes the damage and clears repairNow.</summary>
    private void Repair()
    {
        deformation = 0f;
        repairNow = false;
    }
}
