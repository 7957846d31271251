/*
 * Deals area damage around its position, either at once when spawned or, for a mine, after it arms
 * and a fuse runs out. A non-mine calls DealDamage from Start. A mine calls CheckForEnemies on a
 * timer in FixedUpdate, and either a target inside the radius or mineDuration running out sets
 * triggered. Once triggered, triggerTimer counts down to DealDamage. DealDamage gathers each
 * d_Materiel under a buckstop within radius, arms other explosives instead of hurting them,
 * damages the rest through the attached d_antiMateriel, then destroys itself and spawns the blast
 * effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Exploding : MonoBehaviour
{
    public d_antiMateriel myAntiMat;

    public float radius = 10f;

    public bool mine;
    public float mineDuration = 15f;
    public float mineDurRemain;
    public float checkFreq = 0.5f;
    public float checkTimer;
    public bool triggered;
    /// <summary>
    /// Fuse length in seconds after triggering, and it only counts down once triggered is set; with
    /// the default 1, a mine blows one second after arming.
    /// </summary>
    public float triggerTimer = 1f;
    public GameObject trigger;

    public GameObject heavyexplosion;
    public GameObject blastVisual;
    public float blastVisualDuration = 0.2f;

    /// <summary>
    /// DealDamage sets this so that OnDestroy, which runs later, knows a real blast happened and
    /// skips the small effect. It also keeps FixedUpdate from calling DealDamage again before
    /// Destroy takes effect.
    /// </summary>
    bool explodedOrdnance = false;
    public GameObject lightexplosion;
    bool isApplicationQuitting = false;

    public List<d_Materiel> materiels = new List<d_Materiel>();

    #region Init
    void Awake()
    {
        myAntiMat = GetComponent<d_antiMateriel>();
        if (mine)
        {
            mineDurRemain = mineDuration;
        }
    }

    // After Instantiate has returned, so the round that spawned it has handed it the damage dealer.
    void Start()
    {
        if (!mine)
        {
            DealDamage();
        }
    }
    #endregion
    #region Mine Stuff
    public void FixedUpdate()
    {
        if (!mine)
        {
            return;
        }
        if (!triggered)
        {
            checkTimer -= Time.deltaTime;
            if (checkTimer <= 0)
            {
                CheckForEnemies();
            }
            mineDurRemain -= Time.deltaTime;
            if (mineDurRemain <= 0)
            {
                TriggerMine();
            }
        }
        else
        {
            triggerTimer -= Time.deltaTime;
            if (triggerTimer <= 0 && !explodedOrdnance)
            {
                DealDamage();
            }
        }
    }

    public void CheckForEnemies()
    {
        buckstop b;
        d_Materiel m = null;
        Collider[] col = Physics.OverlapSphere(transform.position, radius);

        for (int i = 0; i < col.Length; i++)
        {
            if ((b = col[i].GetComponentInParent<buckstop>()) != null)
            {
                m = b.GetComponentInChildren<d_Materiel>();
                // Targets that carry their own Exploding are ignored, so another charge nearby
                // does not set this mine off. Targets already in materiels are skipped, so each is
                // recorded once.
                if (m != null && m.gameObject.GetComponent<Exploding>() == null && !materiels.Contains(m))
                {
                    materiels.Add(m);
                    TriggerMine();
                }
            }
        }
        checkTimer = checkFreq;
    }

    public void TriggerMine()
    {
        triggered = true;
        trigger.gameObject.SetActive(true);
    }

    public void SelfDestruct()
    {
        TriggerMine();
    }
    #endregion
    #region Dealing Damage
    void DealDamage()
    {
        // The list starts fresh, so only what is inside the radius now gets damaged, not what
        // earlier mine checks recorded.
        materiels = new List<d_Materiel>();
        buckstop b;
        d_Materiel m = null;
        Collider[] col = Physics.OverlapSphere(transform.position, radius);

        for (int i = 0; i < col.Length; i++)
        {
            if ((b = col[i].GetComponentInParent<buckstop>()) != null)
            {
                m = b.GetComponentInChildren<d_Materiel>();
                if (m != null && !materiels.Contains(m))
                {
                    Exploding e = null;
                    // This is the chain reaction: another explosive is armed through SelfDestruct
                    // rather than taking damage.
                    if ((e = m.GetComponent<Exploding>()) != null)
                    {
                        e.SelfDestruct();
                    }
                    else
                    {
                        materiels.Add(m);
                    }
                }
            }
        }

        if (materiels.Count > 0)
        {
            for (int i = 0; i <materiels.Count; i++)
            {
                float d = Vector3.Distance(transform.position, materiels[i].transform.position);

                // Get a value between 0 (at the completion of its radius) and 1 (being at the exact center of gameobject);
                float m1 = -(d - radius) / radius;

                materiels[i].materielTakeDamage(myAntiMat);
            }
        }


        // Destroy only takes effect at the end of the frame. That keeps transform.position valid
        // for the effects spawned below, and lets explodedOrdnance be set before OnDestroy runs.
        Destroy(gameObject);
        Instantiate(heavyexplosion, transform.position, Quaternion.identity);
        GameObject g = Instantiate(blastVisual, transform.position, Quaternion.identity);
        g.SetActive(true);
        Destroy(g, blastVisualDuration);
        explodedOrdnance = true;
    }
    #endregion
    #region
    private void OnDestroy()
    {
        if (!explodedOrdnance)
        {
            if (!triggered)
            {
                // No debris effect is spawned while the application is shutting down and scene
                // objects are being torn down.
                if (!isApplicationQuitting)
                {
                    GameObject g = Instantiate(lightexplosion, transform.position, Quaternion.identity);
                    Destroy(g, 0.5f);
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        isApplicationQuitting = true;
    }
    #endregion
}
