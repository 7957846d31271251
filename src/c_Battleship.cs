/*
 * Controls a battleship ControlledObj. The left stick turns and drives the Rigidbody, and the
 * right stick yaws mainrot and pitches subrot within limits. Every checkfreq seconds, one shared
 * radar picks a target for each turret's aimer in turn. Start hands the damage dealer dd to all
 * child materiel, guns and turrets. Die silences the children's shooters, aimers, turret input and
 * triggers, then DoExplosions spawns explosions around the hull until explosionduration runs out.
 * Engine part losses cut speed and turn rate.
 */
using UnityEngine;

public class c_Battleship : ControlledObj 
{
	public d_Materiel materiel;

	public float velomod = .5f;
	public float moveSpeed = 5;
	public float baseRotSpeed = 60;

	float clampedSubrot;
	public Transform mainrot;
	public float turretRotSpeed;
	public Transform subrot;

	public float minRot;
	public float maxRot;

	public GameObject explosion;
	public float explosionduration = 10;
	public float currexplodedura;

	public float explosdelay = 1;
	public float currexplosdelay;

	public float explvariancey = 20;
	public float explvariancex = 20;
	public float explvariancez = 20;

	public bool isexploding;
	Vector3 exploposition;

	public float speedLossOnEngineDestruct = 5.9f;
	float fullspeed;
	float fullturn;

	aiB_Detect radar;
	public c_Turret[] turrets;
    public aiB_Aim[] aimers;

    
    public float checkfreq = .5f;
    float currcheckdelay; 

	void OnEnable()
	{
		// Runs on every enable and reactivates the materiel that Die switches off.
		LinkToDamageDealer ();

		materiel.gameObject.SetActive (true);
	}

	void Awake ()
	{
		rgbdy = GetComponent<Rigidbody> ();
		materiel = GetComponentInChildren<d_Materiel> ();
		fullspeed = moveSpeed;
		fullturn = baseRotSpeed;

		radar = GetComponentInChildren<aiB_Detect> ();
		turrets = GetComponentsInChildren<c_Turret> ();
        // Aimers are stored at the same index as their turret; HandleGunAIs relies on this
        // pairing.
        aimers = new aiB_Aim[turrets.Length];
        for (int i = 0; i < turrets.Length; ++i)
        {
            aimers[i] = turrets[i].GetComponentInChildren<aiB_Aim>();
        }
	}

	void Start ()
	{

		materiel.FullHealth ();

		// The true argument includes inactive children, so disabled parts also get the damage
		// dealer.
		d_Materiel [] m = GetComponentsInChildren<d_Materiel> (true);
		foreach (d_Materiel mat in m) 
		{
			mat.thisMaterielDamageDealer = dd;
		}

		d_wep_Gun [] g = GetComponentsInChildren<d_wep_Gun> (true);
		foreach (d_wep_Gun gun in g) 
		{
			gun.myDamageDealer = dd;
		}

		c_Turret[] t = GetComponentsInChildren<c_Turret> (true);
		foreach (c_Turret tt in t)
		{
			tt.dd = dd;
		}
	}

	void FixedUpdate ()
	{
		if (isexploding)
			DoExplosions ();

		if (dead)
			return;

		MoveTank ();
		RotateTurret ();
		HandleGunAIs ();
	}

	void MoveTank ()
	{
		// lsx turns at baseRotSpeed degrees per second, and lsy moves along the hull's forward
		// axis at moveSpeed.
		rgbdy.MoveRotation (rgbdy.rotation * 
		                    Quaternion.Euler (Vector3.up * baseRotSpeed * lsx * Time.deltaTime));

		rgbdy.MovePosition (transform.position + 
		                    (transform.forward * lsy * moveSpeed * Time.deltaTime));
	}

	void RotateTurret ()
	{
		mainrot.Rotate (Vector3.up * turretRotSpeed * rsx * Time.deltaTime);

		clampedSubrot += turretRotSpeed * Time.deltaTime * -rsy;
		// Mathf.Clamp takes the lower bound first, so maxRot acts as the minimum angle and minRot
		// as the maximum. Positive rsy lowers the angle.
		clampedSubrot = Mathf.Clamp (clampedSubrot, maxRot, minRot);
		subrot.localEulerAngles = new Vector3 (clampedSubrot, 0, 0);
	}

	public override void Die ()
	{
		if (dead)
			return;

		isexploding = true;
		currexplodedura = explosionduration;

		dead = true;
		materiel.gameObject.SetActive (false);


		aiB_Shoot[] s = GetComponentsInChildren<aiB_Shoot> ();
		foreach (aiB_Shoot ss in s) 
		{
			ss.usewep = false;
		}

		aiB_Aim[] a = GetComponentsInChildren<aiB_Aim> ();
		foreach (aiB_Aim aa in a)
        {
			aa.enabled = false;
		}

		c_Turret[] t = GetComponentsInChildren<c_Turret> ();
		foreach (c_Turret tt in t)
        {
			tt.rsx = tt.rsy = 0;
		}

		d_wep_Gun[] g = GetComponentsInChildren<d_wep_Gun> ();
		foreach (d_wep_Gun gg in g)
        {
			gg.triggersDown = false;
		}
	}

	void DoExplosions ()
	{
		currexplodedura -= Time.deltaTime;
		if (currexplodedura <= 0) 
		{
			isexploding = false;
		}

		// The first explosion spawns on the first step after death, since currexplosdelay starts
		// at zero; after that one spawns every explosdelay seconds.
		currexplosdelay -= Time.deltaTime;
		if (currexplosdelay <= 0) 
		{
			currexplosdelay = explosdelay;
		} 
		else 
		{
			return;
		}

		// The offset uses world axes: 0 to explvariancey upward and ± the x and z variances
		// sideways and forward.
		exploposition = transform.position + Vector3.up*Random.Range(0,explvariancey)
			+ Vector3.right*Random.Range(-explvariancex,explvariancex)
				+ Vector3.forward*Random.Range(-explvariancez,explvariancez);

		Instantiate (explosion, exploposition, transform.rotation);
	}

	public void PartDestruct (d_Materiel subobject)
	{
		if (subobject.subObjectType == d_Materiel.SubObjectType.engine) 
		{
			// Each engine loss takes a fixed fraction of the starting values; with defaults, speed
			// drops by 5/5.9, about 0.85.
			moveSpeed -= (fullspeed/speedLossOnEngineDestruct);
			baseRotSpeed -= (fullturn/speedLossOnEngineDestruct);
		}
        materiel.materielTakeDirectDamage(subobject.subobjHealthAsPercent);

	}

	void HandleGunAIs ()
	{
        currcheckdelay -= Time.deltaTime;
        if (currcheckdelay <= 0f)
        {
            // The single radar is reused for all turrets, with its aimer swapped before each
            // acquisition.
            currcheckdelay = checkfreq;
            for (int i = 0; i < turrets.Length; ++i)
            {
                radar.aimer = aimers[i];
                radar.TargetAcquisitions(turrets[i].transform);
            }
        }
	}
}
