/*
 * Moves a mech's rigidbody each physics tick from the stick values lsx and lsy (move) and rsx
 * (turn). Each tick removes any active dash velocity, steers each local axis toward its target
 * with acceleration or drag, turns the body and adds a vertical term. It then writes the result,
 * adds the dash back and faces the model along its horizontal motion. Ground contact and slope are
 * measured at the end of the tick, so they affect the next tick.
 */
using System;
using UnityEngine;

public class m_Mech : MonoBehaviour
{
    public Rigidbody rb;
    [Header("baseMove")]
    public float turnRate = 120;
    public float accelH = 30;
    public float topSpeedH = 10;
    public float acceHreverse = 60;
    private float origTopSpeed;
    [Header("moveStats")]
    public Vector3 trueVeloLocal;
    public Vector3 intentVelo;
    public Vector3 pseudoVeloLocal;
    public Vector3 momentumVector;
    public float dragH = 1.5f;
    public float antigrav = 2;
    public float lsy, lsx, rsx;
    public ControlledObj co;
    public Vector3 intentworldvelo;
    public float riseval = 1;
    public bool drawsphere = true;
    private Vector3 trueforward;
    public bool slide;

    public bool Aheld, overdriver;
    

    public float maxdist = 1;
    [Header("groundCheck")]
    public Collider[] contactColliders;
    public CapsuleCollider cc;
    public Transform point, cube;
    public bool groundcontact;
    public LayerMask mask;
    public float fallspeed = 5;
    public float affectedTopSpeed;
    public GroundState groundstate;
    public enum GroundState { flat, slope, step, aerial }

    [Header("slopeVals")]
    public float slopeSpeedDivisor = 5;
    public float maxslope = 20;
    public float slopeangle;
    public float maxstepdist = 2;
    public float minstepangle;
    public float slopeForce;
    public float slopeForceRayLength;

    public float dashdura = 0.5f;
    public float dashdelay = 2;
    public float dashforce = 10;
    [Header("dashVals")]
    public bool dashavailable;
    public bool isDashing;
    public float liftforce = 10;
    public float currdashremaining, dashdelayremaining;
    public Vector3 worlddashvelo;
    private bool slidegrounded;

    private void Awake()
    {
        rb = GetComponentInParent<Rigidbody>();
        rb.drag = 0;
        co = GetComponentInParent<ControlledObj>();

        origTopSpeed = topSpeedH;
    }
    public void FixedUpdate()
    {
        if (overdriver)
        {
            if(Aheld)
            {
                // While overdrive is on and the button is held, top speed rises by dashforce: 10
                // plus 10 gives 20.
                topSpeedH = origTopSpeed + dashforce;
            }
            else
            {
                topSpeedH = origTopSpeed;
            }    
        }

        co.currSpeedAsString = Math.Round(rb.velocity.magnitude, 0) + "mps/" + topSpeedH;

        trueVeloLocal = rb.transform.InverseTransformDirection(rb.velocity);
        pseudoVeloLocal = trueVeloLocal;

        isDashing = currdashremaining > 0f;

        //affected move values
        if(isDashing)
        {
            // Removing the dash impulse leaves only walking velocity, so the acceleration logic
            // does not fight the dash or count it toward the cap; the dash is added back later.
            pseudoVeloLocal -= rb.transform.InverseTransformDirection(worlddashvelo);
        }
        // Steeper ground lowers the cap: a 20 degree slope with a divisor of 5 takes a top speed
        // of 10 down to 6, and 50 degrees or more down to 0.
        affectedTopSpeed = Mathf.Max(0, topSpeedH - (slopeangle / slopeSpeedDivisor));

        if (isDashing)
        {
            // During a dash the stick is scaled to full deflection, or replaced by the body's
            // forward axis when there is no input, and written back into lsx and lsy.
            var dashlsv3 = new Vector3(lsx, 0, lsy).normalized;

            if(dashlsv3 == Vector3.zero)
            {
                dashlsv3 = Vector3.forward;
            }

            lsy = dashlsv3.z;
            lsx = dashlsv3.x;
        }
        //apply and cancel z move
        if (lsy == 0 || (isoutside(pseudoVeloLocal.z, -affectedTopSpeed, affectedTopSpeed)))
        {
            // With no input, or when over the cap, velocity decays by drag: 1.5 times a 0.02 step
            // scales it by 0.97 per tick. Pushing the opposite way while over the cap brakes with
            // reverse acceleration instead.
            intentVelo.z = pseudoVeloLocal.z * (1 - dragH * Time.fixedDeltaTime);
            //finish decel to 0
            if (lsy != 0 && Math.Sign(lsy) != Math.Sign(pseudoVeloLocal.z))
            {
                intentVelo.z = Mathf.MoveTowards(pseudoVeloLocal.z, affectedTopSpeed * lsy, acceHreverse * Time.fixedDeltaTime);
            }
        }
        //apply and handle z movement
        else
        {
            // Math.Sign(0) is 0, so starting from a standstill uses acceHreverse, not accelH. A
            // speed exactly at the cap counts as inside and takes this branch.
            var givenAcceH = Math.Sign(lsy) == Math.Sign(pseudoVeloLocal.z) ? accelH : acceHreverse;
            intentVelo.z = Mathf.MoveTowards(pseudoVeloLocal.z, affectedTopSpeed * lsy, givenAcceH * Time.deltaTime);
        }

        //apply and cancel move
        if (lsx == 0 || (isoutside(pseudoVeloLocal.x, -affectedTopSpeed, affectedTopSpeed)))
        {
            intentVelo.x = pseudoVeloLocal.x * (1 - dragH * Time.fixedDeltaTime);
            //finish decel to 0
            if (lsx != 0 && Math.Sign(lsx) != Math.Sign(pseudoVeloLocal.x))
            {
                intentVelo.x = Mathf.MoveTowards(pseudoVeloLocal.x, affectedTopSpeed * lsx, acceHreverse * Time.fixedDeltaTime);
            }
        }
        //apply and handle x movement
        else
        {
            var givenAcceH = Math.Sign(lsx) == Math.Sign(pseudoVeloLocal.x) ? accelH : acceHreverse;
            intentVelo.x = Mathf.MoveTowards(pseudoVeloLocal.x, affectedTopSpeed * lsx, givenAcceH * Time.deltaTime);
        }

        var tvl = pseudoVeloLocal;
        momentumVector = new Vector3(tvl.x / topSpeedH, 0, tvl.z / topSpeedH);

        // Turns at turnRate times rsx degrees per second: full stick at 120 gives 2.4 degrees per
        // 0.02 step.
        rb.MoveRotation(rb.rotation * Quaternion.Euler(Vector3.up * turnRate * rsx * Time.deltaTime));

        intentworldvelo = rb.transform.TransformDirection(intentVelo);
        //dashing logic

        UpdateWorldDashVelo();

        //y delta
        if (isDashing)
        {
            // The vertical term is added to the current vertical velocity instead of replacing it,
            // so each branch acts as an acceleration: lift while dashing, a small push down when
            // grounded, extra fall when airborne.
            intentworldvelo.y = liftforce * Time.deltaTime;
        }
        else if (groundcontact)
        {
            if (slide)
            {
                rb.MovePosition(rb.position + (Vector3.up * riseval * Time.deltaTime));
            }
            else
            {
                intentworldvelo.y =  -antigrav * Time.deltaTime;
            }
        }
        else
        {
            intentworldvelo.y += (-fallspeed * Time.deltaTime);
            //fall
        }

        //extension
        //pseudomasslogic
        rb.velocity += new Vector3(intentworldvelo.x- rb.velocity.x, intentworldvelo.y, intentworldvelo.z- rb.velocity.z);
        // Horizontal velocity was just replaced by the intended velocity, and the dash is added on
        // top, so a dash of 10 adds to the walking speed.
        rb.velocity += worlddashvelo;

        //worldvelocitytilt
        var tempVelo = rb.velocity;
        tempVelo.y = 0;

        trueforward = tempVelo;
        if (trueforward != Vector3.zero)
            transform.forward = trueforward;

        //////ground check
        
        contactColliders = Physics.OverlapSphere(transform.position + cc.center, cc.radius, mask, QueryTriggerInteraction.Ignore);

        // Any non-trigger collider on mask that overlaps a sphere at the capsule center, with the
        // capsule's radius, counts as ground contact.
        groundcontact = contactColliders.Length != 0;

        //step
        if (Physics.Raycast(point.position, point.forward, out RaycastHit canStepRay, maxdist, mask))
        {
            Debug.DrawLine(point.position, canStepRay.point, Color.red);

            // This is the angle between up and the hit normal, so a 30 degree ramp gives 30; it
            // reduces the speed cap on the next tick.
            slopeangle = Vector3.Angle(Vector3.up, canStepRay.normal);

            cube.up = canStepRay.normal;
        }
        else
        {
            Debug.DrawRay(point.position, point.forward * maxdist, Color.green);
            slopeangle = 0;
            cube.up = Vector3.up;
        }
    }

    private void OnDrawGizmos()
    {
        if (drawsphere)
            Gizmos.DrawSphere(transform.position + cc.center, cc.radius);
    }
    public void SetLocalImpulseVelo()
    {
        //is dashing cannot dash again

        if (slide)
        {
            return;
        }

        if (dashavailable)
        {
            var intentLocal = new Vector3(lsx, 0, lsy);
            var worldVelo = rb.transform.TransformDirection(intentLocal).normalized;

            if (worldVelo == Vector3.zero)
            {
                // With no stick input, the dash goes along the body's forward direction.
                worldVelo = rb.transform.forward;
            }

            worlddashvelo = worldVelo * dashforce;
            // The impulse goes into the velocity at once, so the next tick finds it there to remove.
            rb.velocity += worlddashvelo;
            dashavailable = false;
            currdashremaining = dashdura;
            // The cooldown starts with the dash, so with a 0.5 duration and a delay of 2, the next
            // dash is possible 2 seconds after the last one began.
            dashdelayremaining = dashdelay;
        }
    }
   
    private void UpdateWorldDashVelo()
    {
        //bleed tick
        if (currdashremaining > 0f)
        {
            currdashremaining -= Time.deltaTime;

        }
        else
        {
            worlddashvelo = Vector3.zero;
            currdashremaining = 0f;
        }

        if (!dashavailable)
        {
            // The cooldown counts down only while a dash is unavailable; starting with
            // dashavailable false and a zero delay, a dash becomes available on the first tick.
            dashdelayremaining -= Time.deltaTime;
        }

        if (dashdelayremaining <= 0)
        {
            dashavailable = true;
            dashdelayremaining = 0;
        }
    }
    internal bool isbetween(float i, float min, float max)
    {
        return (min <= i && i < max);
    }
    internal bool isoutside(float i, float min, float max)
    {
        return (i < min || i > max);
    }

    internal bool isgreater(float check, float against)
    {
        return (Mathf.Abs(check) > Mathf.Abs(against));
    }

    private void OnCollisionStay(Collision collision)
    {
    }
}
