/*
 * When enabled with smoke off, gathers the d_Materiel under every object that has a buckstop
 * ancestor within blindEffectRadius. It then blinds each AI shooter and player controller above
 * those materiels, for a time that shrinks linearly with distance. FixedUpdate removes the object
 * once objectDuration has run out, and the smoke flag skips the blinding so only that timed
 * removal happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class Blinding : MonoBehaviour {
    /// <summary>
    /// Nothing here clears the list, so anything already in it, whether set in the Inspector or
    /// found on an earlier enable, is blinded again.
    /// </summary>
    public List<d_Materiel> materiels = new List<d_Materiel>();
    public float blindEffectRadius = 20f;
    public float blindDuration = 2f;
    public float blindReducAtMaxRange = 0.5f;

    public float aiBlindModifier = 2f;
    public DamageDealer damageDealer;

    public float objectDuration = 1f;
    public bool DebugTargetsBlinded = false;

    public bool smoke = false;

    void OnEnable()
    {
        if (smoke) return;

        d_Materiel matThisHit = null;
        Collider[] blasts = Physics.OverlapSphere(transform.position, blindEffectRadius);
        for (int i = 0; i < blasts.Length; i++)
        {
            buckstop bs;

            if ((bs = blasts[i].GetComponentInParent<buckstop>()) != null) matThisHit = bs.GetComponentInChildren<d_Materiel>();

            if (matThisHit != null && !materiels.Contains(matThisHit)) materiels.Add(matThisHit);
        }

        //prepare to blind
        if (materiels.Count > 0)
        {
            for (int i = 0; i < materiels.Count; i++)
            {
                //determine how much to blind this target based on range from this blind
                float dist = Vector3.Distance(transform.position, materiels[i].transform.position);
                // Simplifies to blindDuration * (1 - dist * blindReducAtMaxRange /
                // blindEffectRadius). With the defaults a target at the centre gets 2 s, and one
                // at 20 units gets 2 * (1 - 20 * 0.5 / 20) = 1 s.
                float timeBlinded = blindDuration * ((dist - (blindEffectRadius / blindReducAtMaxRange)) / (0 - (blindEffectRadius / blindReducAtMaxRange)));

                //blind the ai.
                aiB_Shoot aiweps;
                if ((aiweps = materiels[i].GetComponentInParent<aiB_Shoot>()) != null)
                {
                    aiweps.Blinded(timeBlinded * aiBlindModifier);
                    if (DebugTargetsBlinded)
                        Debug.LogError(aiweps.name + timeBlinded * 3);
                }

                //blind the player
                p_playerController p;
                if ((p = materiels[i].GetComponentInParent<p_playerController>()) != null)
                {
                    p.UIandCam.Blinded(timeBlinded);
                    if (DebugTargetsBlinded)
                        Debug.LogError(p.name + timeBlinded);
                }
            }
        }


    }

    public void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime is the fixed step, so objectDuration counts down in
        // seconds.
        objectDuration -= Time.deltaTime;
        if (objectDuration <= 0)
            Destroy(gameObject);
    }
}
