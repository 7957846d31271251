/*
 * Flies a helicopter ControlledObj. Right stick x yaws, the left stick strafes and moves forward,
 * rt sets climb or descent, and right stick y pitches subrot. The bumpers feed the rocket and
 * machine-gun triggers. A shock turns on gravity and stops the rotor until shockduration runs out.
 * Die does the same, then DelayedActionDeath waits until the body stops falling before ActuallyDie
 * explodes it, deactivates it and drops its loot.
 */
using UnityEngine;

public class c_Heli : ControlledObj
{
	public d_Materiel materiel;

	public float velomod = .5f;
	public float moveSpeed = 8;
	public float baseRotSpeed = 40;

	Rotator rotator;
	float y;

	public Transform subrot;
	float clampedSubrot;

	public float minRot = 90;
	public float maxRot = -90;

	public d_wep_Gun mgL, mgR, rkL, rkR;

	public bool dying;
	public float timeToDie = 3;

	public GameObject explosion;
	public float currHeight;
	public float prevHeight;

	void OnEnable()
	{
		LinkToDamageDealer ();
		stunned = false;
	}

	void Awake ()
	{
		materiel = GetComponentInChildren<d_Materiel> ();
		rgbdy = GetComponent<Rigidbody> ();

		d_wep_Gun[] g = GetComponentsInChildren<d_wep_Gun> ();
		// Needs at least four child guns: the first two are machine guns and the next two are
		// rockets.
		mgL = g[0]; mgR = g[1]; rkL = g[2]; rkR = g[3];
		mgL.velomod = mgR.velomod = velomod;
		rkL.velomod = rkR.velomod = velomod;

		rotator = GetComponentInChildren<Rotator> (true);
	}

	void Start ()
	{
		materiel.FullHealth ();
	}

	void FixedUpdate ()
	{
		if (stunned) 
		{
			HandleShock ();
		}
		else if (!dying)
		{
			Move ();
			RotateSub ();
		}
		

		if (dying)
			DelayedActionDeath ();
	}

	void ToggleRotorActive (bool shouldRorate)
	{
		rotator.enabled = shouldRorate;
	}

	public override void GetShocked (float shockDuration)
	{
		base.GetShocked (shockDuration);
		rgbdy.useGravity = true;
		rkL.triggersDown = rkR.triggersDown = mgL.triggersDown = mgR.triggersDown = false;
		ToggleRotorActive (false);
	}

	public override void HandleShock ()
	{
		if (stunned)
		{
			shockduration -= Time.deltaTime;
			if (shockduration <= 0)
			{
				stunned = false;
				if (!dead)
					rgbdy.useGravity = false;
				
				if (!dying)
					ToggleRotorActive (true);
			}
		}
	}

	void Move ()
	{
		rgbdy.MoveRotation (rgbdy.rotation * 
		                    Quaternion.Euler (Vector3.up * baseRotSpeed * rsx * Time.deltaTime));

        // The return value is ignored; the call matters because it sets y, which the vertical term
        // below uses.
        ReturnZeroToOneAsNegOneToPosOne(rt);
        


        rgbdy.MovePosition (transform.position +
							(transform.forward * lsy * moveSpeed * Time.deltaTime) 
							+ (transform.right * lsx * moveSpeed * Time.deltaTime)
							+ (transform.up * y * moveSpeed * Time.deltaTime));
	}
    float ReturnZeroToOneAsNegOneToPosOne (float input)
    {
        // Maps rt from 0..1 onto -1..1 around the midpoint: 0.75 gives 0.5 (climb), 0.25 gives
        // -0.5 (descend), and 0 or below gives 0.
        if (input > 0)
        {
            if (input > .5f)
            {
                y = (input - .5f) / (.5f);
            }
            else
            {
                y = -(input - .5f) / -(.5f);
            }
        }
        else
        {
            y = 0;
        }
        return y;
    }

	void RotateSub ()
	{
		clampedSubrot += baseRotSpeed * Time.deltaTime * -rsy;
		// As on the battleship, maxRot (-90) is the lower bound and minRot (90) is the upper one.
		clampedSubrot = Mathf.Clamp (clampedSubrot, maxRot, minRot);
		subrot.localEulerAngles = new Vector3 (clampedSubrot, 0, 0);
	}

	void Update ()
	{
		if (dying || stunned)
			return;
		
		// Copies the bumpers to the triggers every frame unless dying or stunned.
		rkL.triggersDown = rkR.triggersDown = bumpR;
		mgL.triggersDown = mgR.triggersDown = bumpL;
	}

	public override void Die ()
	{
		rkL.triggersDown = rkR.triggersDown = mgL.triggersDown = mgR.triggersDown = false;

		rgbdy.useGravity = true;
		// Starting half a unit above the body makes the first check pass. Each step after that
		// compares with the previous height, so death follows once the fall stops.
		prevHeight = rgbdy.position.y + .5f;
		dying = true;
		ToggleRotorActive (false);
	}

	public void DelayedActionDeath ()
	{
		currHeight = rgbdy.position.y;
		if (currHeight >= prevHeight) 
		{
			ActuallyDie ();
		} 
		else 
		{		
			prevHeight = currHeight;
		}
	}
	public void ActuallyDie ()
	{
		if (dead)
			return;

		dead = true;
		Instantiate (explosion, transform.position, transform.rotation);

		gameObject.SetActive (false);
		// Includes an inactive component and is called after the object is switched off.
		GetComponentInChildren<p_DropOnDeath> (true).DropOnDeath ();

		rgbdy.useGravity = false;
		dying = false;
	}

	public override void Respawn ()
	{
        dead = false;
		rgbdy.isKinematic = false;
        dd.YouRespawned();
		materiel.FullHealth ();
		// The game rules place the transform before the object is reactivated.
		g_GameManager.gm.rules.Respawn (transform);
        gameObject.SetActive(true);
		ToggleRotorActive (true);
	}
}
