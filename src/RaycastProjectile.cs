/*
 * Moves a pooled projectile by hand each frame and sweeps ahead for hits instead of relying on
 * physics movement. PseudoInstantiate calls Init on each handout to reset the timers, the start
 * point and, for arcing shots, the target. Update then advances the projectile along a straight,
 * falling, wobbling or parabolic path, sphere-casts that step, and on the nearest hit damages the
 * struck materiel and calls InstExplosion. When its lifetime runs out it goes back to the pool;
 * when a detonation timer is used instead, it explodes.
 */
using UnityEngine;
using System;

public class RaycastProjectile : MonoBehaviour
{
    [HideInInspector]
    public d_antiMateriel antiMateriel;

    Collider thiscol;
    bool capsule = false;
    float colradius;

    Vector3 currentpos;

    public float projspeed;
    public float velomod = 1;
    public float projdura;
    public float currProjDura;
    Vector3 forward;
    Vector3 nextpos;
    Vector3 normalizeddirection;
    public bool drawline;
    public float drawlinedura = 10;
    public bool inacc;
    public float inaccV,inaccH;
    public bool fall;

    public float fallRate = 0.5f;

    public GameObject explsn;

    public LayerMask layermask;

    public bool usePremaDet;
    public float premaDet = 0;
    public float detTimer;

    float interval = 0.05f;
    public GameObject particleSystem;
    GameObject tempParticles;

    buckstop buckstop;
    d_Materiel otherMateriel;
    d_antiMateriel otherAntiMateriel;

    public bool parabola;
    public float anim;
    public Vector3 startpos;
    public Vector3 targetpos;
    public float heightfactor;
    public float height;

    float internalinterval = 0;

    public bool explode;
    public float radius;
    public Transform centerpoint;

    public CapsuleCollider cc;

    private void Awake()
    {
        antiMateriel = GetComponent<d_antiMateriel>();
        thiscol = GetComponentInChildren<Collider>();
        // Only a capsule collider enables the hit sweep in Update. The sweep radius is half the
        // collider object's x scale.
        if (thiscol.GetType() == typeof(CapsuleCollider))
        {
            capsule = true;
            colradius = thiscol.transform.localScale.x/2;
        }

        if (explode)
        {
            // Explosive rounds take their blast radius from the assigned CapsuleCollider.
            radius = cc.radius;
        }

        if (particleSystem)
        {
            particleSystem.SetActive(false);
        }
    }
    public void Init()
    {
        // A projectile either detonates on detTimer or expires on currProjDura. Only the chosen
        // timer is reset here.
        if (usePremaDet)
        {
            detTimer = premaDet;
        }
        else
        {
            currProjDura = projdura;
        }
        currentpos = transform.position;
        startpos = transform.position;

        if (parabola)
        {
            // Arcing shots aim at the blastzone of the c_Mech under the shooter's damage dealer,
            // so damagedealer must be set before Init. PseudoInstantiate sets it when it is given
            // one.
            targetpos = antiMateriel.damagedealer.GetComponentInChildren<c_Mech>().blastzone.position;
            if (inacc)
            {
                // For scatter, inaccV shifts the target along world x and inaccH along z.
                targetpos += new Vector3(UnityEngine.Random.Range(-inaccV, inaccV), 0, UnityEngine.Random.Range(-inaccH, inaccH));
            }
        }
        if (heightfactor != 0)
        {
            // Arc height scales with range: 40 units at heightfactor 0.25 gives a 10-unit peak.
            // With heightfactor 0, the stored height is kept.
            height = Vector3.Distance(startpos, targetpos) * heightfactor;
        }

        internalinterval = 0;
        ClearEmitters();
        anim = 0;
    }
    void ClearEmitters()
    {
        // Each launch gets a fresh trail instance, so particles from the last flight do not follow
        // the recycled object.
        if (tempParticles)
        {
            Destroy(tempParticles);
        }
        if (particleSystem)
        {
            tempParticles = Instantiate(particleSystem, gameObject.transform);
            tempParticles.SetActive(true);
        }
    }

    public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
    {
        // -4h x squared plus 4h x is 0 at both ends and h at the middle. For example, h 10 at t
        // 0.25 adds 7.5 above the straight line between the start and end heights.
        System.Func<float, float> f = x => -4 * height * x * x + 4 * height * x;

        var mid = Vector3.Lerp(start, end, t);
        
        return new Vector3(mid.x, f(t) + Mathf.Lerp(start.y, end.y, t), mid.z);
    }

    private void Update()
    {
        internalinterval += Time.deltaTime;
        // Only Init resets internalinterval, so this holds the projectile still for its first 0.05
        // s. After that every frame runs, and the timers below do not count down during the hold.
        if (internalinterval < interval)
        {
            return;
        }
        if (usePremaDet)
        {
            detTimer-=Time.deltaTime;
            if (detTimer <= 0)
            {
                InstExplosion(transform.position);
                return;
            }
        }
        else
        {
            currProjDura -= Time.deltaTime;
            if (currProjDura <= 0)
            {
                ProjectilePool.pool.PseudoDestroy(gameObject);
                ClearEmitters();
                return;
            }
        }
        currentpos = transform.position;
        float mod = projspeed* velomod * Time.deltaTime;

        if (parabola)
        {
            // anim is the fraction of the arc covered, so projspeed here means arcs per second;
            // projspeed 0.5 with velomod 1 reaches the target after 2 s.
            anim += mod;
            nextpos = Parabola(startpos, targetpos, height, anim);
            transform.LookAt(nextpos);
            // The step length becomes the chord to the next arc point, so the sweep covers exactly
            // the distance moved.
            mod = Vector3.Distance(nextpos, currentpos);
        }
        else if (fall)
        {
            // Pitch grows with the distance covered, bending the path downward.
            transform.localEulerAngles += Vector3.right * fallRate * mod;
        }
        else if (inacc)
        {
            transform.localEulerAngles += new Vector3(UnityEngine.Random.Range(-inaccV, inaccV), UnityEngine.Random.Range(-inaccH,inaccH),0) * mod;
        }

        if (!parabola)
        {
            forward = currentpos + transform.forward * mod;
            nextpos = forward;
        }
        normalizeddirection = (nextpos - currentpos).normalized;

        if (drawline)
        {
            Debug.DrawLine(transform.position,nextpos, Color.yellow,drawlinedura);
        }

        RaycastHit[] hits = new RaycastHit[0];
        if (capsule)
        {
            hits = Physics.SphereCastAll(thiscol.transform.position, colradius, normalizeddirection, mod, layermask, QueryTriggerInteraction.Ignore);
            // SphereCastAll returns hits in no set order. Sorting by distance puts the nearest hit
            // first, and the loop ends on that one whatever it is.
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        }
        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                Vector3 hitpoint = hits[i].point;
                // A sweep that starts already overlapping a collider reports a zero point, so the
                // current position is used instead.
                if (hitpoint == Vector3.zero)
                {
                    hitpoint = currentpos;
                }

                if ((buckstop = hits[i].collider.GetComponentInParent<buckstop>()) != null)
                {
                    if ((otherMateriel = buckstop.GetComponentInChildren<d_Materiel>()) != null)
                    {
                        // The shooter's own materiel takes no damage, but the shot still explodes
                        // there by falling through to the call below.
                        if (otherMateriel != antiMateriel.damagedealer.materiel)
                        {
                            otherMateriel.materielTakeDamage(antiMateriel);
                            InstExplosion(hitpoint);
                            return;
                        }
                    }
                }
                InstExplosion(hitpoint);
                return;
            }
        }
        // This is only reached when there is no hit, so the projectile never moves into something
        // it struck.
        transform.position = nextpos;
    }

    void InstExplosion(Vector3 pos)
    {
        // The projectile returns to the pool before the blast spawns, and the blast inherits the
        // damage dealer. Instantiate runs Awake but not Start, so an Exploding on the blast
        // already has its dealer when its Start calls DealDamage.
        ProjectilePool.pool.PseudoDestroy(gameObject);
        ClearEmitters();
        GameObject g = Instantiate(explsn, pos, Quaternion.identity, ProjectilePool.pool.liveEffects);
        d_antiMateriel a;
        if ((a = g.GetComponentInChildren<d_antiMateriel>()) != null)
        {
            a.damagedealer = antiMateriel.damagedealer;
        }
        Blinding b;
        if ((b = g.GetComponentInChildren<Blinding>()) != null)
        {
            b.damageDealer = antiMateriel.damagedealer;
        }
    }
}
