/*
 * Scans a sphere around itself for DamageDealers, splits them by faction into allies and enemies,
 * and hands the nearest enemy's d_Materiel to the aimer and to every shooter under it. Awake finds
 * its own DamageDealer and aiB_Aim among its parents, so both must exist there. With runself set,
 * scans happen only every checkfreq seconds; with runself off, every FixedDetect call scans, as
 * when the AI manager drives it through FixedCall.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class aiB_Detect : MonoBehaviour, IAIAddable {
    public DamageDealer dd;

    public aiB_Aim aimer;
    public aiB_Shoot[] shooters;

    /// <summary>
    /// Countdown to the next scan; it starts at 0, so the first self-run tick scans at once.
    /// </summary>
    public float currcheckdelay;
    public float checkfreq = 0.5f;

    public float scanrange = 50;

    public bool runself;
    private float truetime;

    private float targetdist;

    public List<DamageDealer> enemydd = new List<DamageDealer>();
    public List<DamageDealer> allydd = new List<DamageDealer>();

    public LayerMask layerMask;
    private DamageDealer checkdd;

    public bool drawspheres;

    public g_GameManager gm;

    public d_Materiel targetedMateriel;

    private void Awake() {
        dd = GetComponentInParent<DamageDealer>();
        aimer = transform.GetComponentInParent<aiB_Aim>();
        shooters = aimer.GetComponentsInChildren<aiB_Shoot>();
    }
    private void Start() {
        ReflectSelfToAIManager(true);
    }
    private void OnEnable() {
        ReflectSelfToAIManager(true);
    }
    private void OnDisable() {
        ReflectSelfToAIManager(false);
    }
    public void ReflectSelfToAIManager(bool add) {
        if (aiManager.AImanager) {
            aiManager.AImanager.ReflectSelfToAIManager(add, this, this);
        }
    }
    public void RunSelf(bool self) {
        runself = self;
    }
    private void FixedUpdate() {

        if (runself)
        {
            FixedDetect();
            // The step is stored after detecting, so each countdown uses the previous tick's step,
            // and 0 on the first tick.
            truetime = Time.fixedDeltaTime;
        }

    }
    public void FixedCall(float truetime)
    {

        FixedDetect();
        this.truetime = truetime;
    }
    public void FixedDetect() {

        if (runself) {
            currcheckdelay -= truetime;
            if (currcheckdelay <= 0) {
                currcheckdelay = checkfreq;
                TargetAcquisitions(transform);
            }
        } else {
            TargetAcquisitions(transform);
        }

    }

    public void TargetAcquisitions(Transform lookloc) {
        // Both lists are rebuilt from scratch on every scan.
        enemydd.Clear();
        allydd.Clear();

        // Only colliders on layerMask within scanrange are seen.
        Collider[] cols = Physics.OverlapSphere(lookloc.position, scanrange, layerMask);

        for (int i = 0; i < cols.Length; i++) {
            if (cols[i].gameObject.activeInHierarchy) {
                // One unit can own several colliders, hence the Contains checks; this unit's own
                // colliders match dd's faction and land among the allies.
                if ((checkdd = cols[i].GetComponentInParent<DamageDealer>()) != null) {
                    if (checkdd.faction == dd.faction) {
                        if (!allydd.Contains(checkdd)) {
                            allydd.Add(checkdd);
                        }
                    }else if (!enemydd.Contains(checkdd)) {
                        enemydd.Add(checkdd);
                    }
                }
            }
        }

        // Starting at scanrange means an enemy whose collider reaches into range but whose
        // transform lies farther out is never chosen.
        float curdist = scanrange;

        if (enemydd.Count == 0) {
            SetTarget(null);
        } else {

            foreach (DamageDealer d in enemydd) {
                d_Materiel m = d.materiel;
                float dist = Vector3.Distance(lookloc.position, m.transform.position);
                // SetTarget runs for every closer enemy met, so the last call wins; if enemies
                // exist but none is closer than scanrange, the previous target stays.
                if (dist < curdist) {
                    curdist = dist;
                    SetTarget(d.materiel);
                }
            }
        }
    }

    private void OnDrawGizmos() {
        if (drawspheres) {

            //scanning
            Gizmos.color = enemydd.Count > 0 ? Color.red : Color.blue;
            Gizmos.DrawWireSphere(transform.position, scanrange);
        }
    }
    private void OnDrawGizmosSelected()
    {

        //scanning
        Gizmos.color = enemydd.Count > 0 ? Color.red : Color.blue;
        Gizmos.DrawWireSphere(transform.position, scanrange);
    }

    /// <summary>
    /// Null clears the aimer's target and every shooter's; targetedMateriel mirrors whatever value
    /// is passed.
    /// </summary>
    public void SetTarget(d_Materiel m) {
        if (m == null) {
            aimer.aimTarget = null;
        }else {
            aimer.aimTarget = m.transform;
        }
        for (int i = 0; i < shooters.Length; i++) {
            shooters[i].targetedMateriel = m;
        }

        if (m == null) {
            targetedMateriel = null;
        } else {
            targetedMateriel = m;
        }
    }
}
