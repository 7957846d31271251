/*
 * Drives a tank each physics step by writing virtual stick and bumper values into its
 * ControlledObj. The left stick steers toward moveTarget, the right stick aims rotationObject at
 * the current target, and the bumpers fire the machine gun and cannon. Targets are the active
 * d_Materiel of the players listed by g_GameManager. The nearest one within seekrange is kept
 * until it leaves range or deactivates. LinkControlledObject must run before FixedUpdate, because
 * the movement and aiming steps write into co.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ai_Tank : aiBase 
{
	bool initd;
	ControlledObj co;

	public bool shouldmove;
	public Transform baseObject;
	public Transform moveTarget;
	public Vector3 moveinput;
	public float seekrange = 50;
	public float tooclose = 5;

	public d_Materiel targetedMateriel;
	public List<d_Materiel> targetlist;

	public float attackthreshold =3;

	public bool drawspheres;

	public Transform rotationObject;
	public Vector3 targetrotation;
	public Vector3 desirrota;
	Vector3 targetposition;

	public Vector3 inputrotation;

	public c_Tank tc;
	public bool shouldattack;
	public bool usecannon;
	public float targetdist;

	Vector3 oldtargetpos;
	public float targettraveldist;

	public bool usemg;
	public bool firingmg;
	public float mgburstdura = 5;
	public float mgburstdelay = 3;
	public float currmgburst;
	public float currmgburstdelay;

	public override void LinkControlledObject(ControlledObj newco)
	{
		SetupControlledObj(newco);
	}

	void Awake ()
	{
		Init ();
	}

	void Start () 
	{
	}

	public void Init ()
	{
		if (initd)
			return;
	}

	void SetupControlledObj(ControlledObj newco)
	{
		co = newco;
		// Includes inactive children, and points the found materiel back to this AI as its damage
		// dealer.
		materiel = co.GetComponentInChildren<d_Materiel>(true);
		materiel.thisMaterielDamageDealer = this;
	}
	
	void FixedUpdate ()
	{
		HandleMovement ();
		HandleCombat ();
	}

	public void HandleMovement ()
	{
		if (shouldmove) 
		{
			MoveToTarget ();
		}
	}

	void MoveToTarget ()
	{
		// Puts the offset into baseObject's local space, where x is sideways and z is forward;
		// Move maps these to lsx and lsy.
		moveinput = baseObject.transform.InverseTransformDirection (moveTarget.position - baseObject.transform.position);
		Move ();
	}
	void Move (Vector3 v)
	{
		// Offsets longer than one unit are flattened and cut to unit length, e.g. a target 10
		// ahead gives (0,0,10) and then lsy 1. Nearer targets pass through unchanged, so the tank
		// eases in.
		if (v.magnitude > 1f)
		{
			v.y = 0;
			v.Normalize();
		}
		co.lsx = v.x;
		co.lsy = v.z;
	}

	void Move ()
	{
		Move (moveinput);
	}

	void HandleCombat ()
	{
		TargetAcquisitions ();
		LockOn ();
		AttackInputs ();
	}

	void TargetAcquisitions ()
	{
		if (targetedMateriel != null) 
		{
			targetdist = Vector3.Distance (targetedMateriel.transform.position, transform.position);
			if (targetdist > seekrange || !targetedMateriel.gameObject.activeInHierarchy) 
			{
				// Releases the target once it is beyond seekrange or inactive; SetTarget(null)
				// also lifts both bumpers.
				SetTarget (null);
			}

		} 
		else 
		{
			targetlist = new List<d_Materiel> ();

			foreach (p_playerController pc in g_GameManager.gm.playerControllers)
			{
				if (pc.materiel.gameObject.activeInHierarchy)
				{
					targetlist.Add(pc.materiel);
				}
			}

			// Starting at seekrange means only players nearer than seekrange can be chosen, and
			// the closest one wins. It is assigned directly, not through SetTarget.
			float currclose = seekrange;
			foreach (d_Materiel m in targetlist) 
			{
				float mydist = Vector3.Distance (transform.position, m.transform.position);
				if (mydist < currclose) 
				{
					currclose = mydist;
					targetedMateriel = m;
				}
			}
		}
	}
	void OnDrawGizmos ()
	{
		if (!drawspheres)
			return;

		Gizmos.color = targetedMateriel == null ? Color.white : Color.yellow;
		Gizmos.DrawWireSphere (transform.position, seekrange);
		Gizmos.color = targetdist <= tooclose ? Color.red : Color.yellow;
		Gizmos.DrawWireSphere (transform.position, tooclose);
	}

	void SetTarget (d_Materiel m)
	{
		if (m == null) 
		{
			targetedMateriel = null;
			print ("Target Destroyed");
			co.bumpL = co.bumpR = false;
		} 
		else 
		{
			targetedMateriel = m;
			print ("Commencing Hostilities");
		}
	}

	void LockOn ()
	{
		if (targetedMateriel == null) 
		{
			// With no target, the turret aims at a point 10 units ahead of the base, which
			// re-centres it.
			targetposition = baseObject.position + baseObject.transform.forward*10;
		} 
		else 
		{
			targetposition = targetedMateriel.transform.position;
		}

		inputrotation = rotationObject.transform.InverseTransformDirection(targetposition - rotationObject.transform.position);

		Turn ();
	}

	void Turn ()
	{
		// Drops depth so that local x and y become yaw and pitch stick input. E.g. a target at
		// local (20,0,20) gives (20,0,0), normalised to rsx 1.
		Vector3 falseset = inputrotation;
		falseset.z = 0;
		if (falseset.magnitude > 1f)
			falseset.Normalize ();
		co.rsx = falseset.x;
		co.rsy = falseset.y;

	}

	float CheckRound(float f)
	{
		// Wraps angles above 180 into the negative range, e.g. 270 becomes -90.
		if (f > 180)
		{
			f -= 360;
		}
		return f;
	}

	public void AttackInputs ()
	{
		if (targetedMateriel == null)
			return;
		
		// Target speed in units per second: e.g. moving 0.1 in a 0.02 s step gives 5, which is
		// above the default attackthreshold of 3.
		targettraveldist = Vector3.Distance (targetedMateriel.transform.position, oldtargetpos)/Time.deltaTime;
		oldtargetpos = targetedMateriel.transform.position;

		if (shouldattack) 
		{
			if (usecannon)
			{
				// The cannon fires only when rechambered and the target is either slow enough or
				// within tooclose.
				co.bumpR = tc.cannon.rechambered && (targettraveldist <= attackthreshold || targetdist <= tooclose);
			}
			if (usemg)
			{
				// The machine gun alternates between firing for mgburstdura seconds and pausing
				// for mgburstdelay seconds. With the delay at zero, the first pass starts a burst.
				if (firingmg)
				{
					if (currmgburst > 0)
					{
						co.bumpL = true;
						currmgburst -= Time.deltaTime;
					}
					else
					{
						co.bumpL = false;
						currmgburstdelay = mgburstdelay;
						firingmg = false;
					}
				}
				else if (currmgburstdelay > 0)
				{
					currmgburstdelay -= Time.deltaTime;
				}
				else
				{
					currmgburst = mgburstdura;
					firingmg = true;
				}
			}
		}
	}
}
