/*
 * Casts a ray from aimLoc along its forward axis, ignores hits on its own root hierarchy, and
 * moves fcsTarget to the nearest remaining hit, or to the point maxRange ahead if there is none.
 * When checkTarget is set, it also marks the nearest hit as ally or hostile by comparing that
 * hit's DamageDealer faction with myDD.
 */
using UnityEngine;

public class FCSRoot : MonoBehaviour
{
	[HideInInspector]
	public Transform root;
	public LayerMask layerMask;
	public float maxRange = 1000f;

	RaycastHit closecast;

	public Transform aimLoc;
	public Transform fcsTarget;
	public float currTargetDist;

	public bool checkTarget;
	public enum TargetInSights
	{
		neutral,
		hostile,
		ally
	}
	public TargetInSights targetInSights;

	DamageDealer currtargetdd;
	public DamageDealer myDD;
	
	public void DoRaycast ()
	{
		if (checkTarget)
			targetInSights = TargetInSights.neutral;

		currtargetdd = null;
		bool hitsomething = false;
		
		// Only five hits fit in this buffer, and RaycastNonAlloc does not sort them by distance,
		// so the loop below scans for the nearest one.
		RaycastHit[] hit = new RaycastHit[5];
		int ilimit = Physics.RaycastNonAlloc(aimLoc.position, aimLoc.forward, hit, maxRange, layerMask, QueryTriggerInteraction.Ignore);
		
		// Starts at maxRange, so currTargetDist ends up as maxRange when nothing outside the own
		// hierarchy is hit.
		float currclose = maxRange;
		
		for (int i = 0; i < ilimit; ++i)
		{
			if (hit[i].collider.transform.root == root)
				continue;
			
			float checkdist = hit[i].distance;			
			if (checkdist < currclose) 
			{
				closecast = hit [i];			
				currclose = hit[i].distance;
			}
			
			fcsTarget.position = closecast.point; 
			hitsomething = true;

            // The check only passes for a hit that has just become the nearest (or ties it), so
            // the final faction always belongs to the closest hit.
            if (checkTarget && checkdist == currclose)
            {
                targetInSights = TargetInSights.neutral;
                currtargetdd = hit[i].collider.GetComponentInParent<DamageDealer>();
                if (currtargetdd != null)
                {
                    if (currtargetdd.faction == myDD.faction)
                    {
                        targetInSights = TargetInSights.ally;
                    }
                    else if (currtargetdd.faction != myDD.faction)
                    {
                        targetInSights = TargetInSights.hostile;
                    }
                }
            }
		}
		
		if (!hitsomething)
			fcsTarget.position = aimLoc.position + aimLoc.forward*maxRange;

		currTargetDist = currclose;
	}

}
