/*
 * Fire-control component that registers itself with aiManager while enabled. It either casts its
 * own ray every fixeddelay physics steps or is driven from outside through FixedCall, and it can
 * turn every gun under its parent toward fcsTarget.
 */
using UnityEngine;


public class c_FCS : FCSRoot, IAIAddable
{
	public d_wep_Gun[] wep;
	public bool runself;

	public int delayTimer;
	public int fixeddelay = 5;

	public bool wepslookat;

	public bool drawLine =true;

	void Start()
	{
		ReflectSelfToAIManager (true);
	}

	void OnEnable()
	{
		ReflectSelfToAIManager (true);
	}

	void OnDisable()
	{
		ReflectSelfToAIManager (false);
	}

	public void ReflectSelfToAIManager (bool add)
	{
		if (aiManager.AImanager) aiManager.AImanager.ReflectSelfToAIManager (add, this, this);
	}

	void Awake ()
	{
		// DoRaycast compares hit roots against this to skip the vehicle's own colliders.
		root = transform.root;
		wep = transform.parent.GetComponentsInChildren<d_wep_Gun> ();
		myDD = GetComponentInParent<DamageDealer> ();
	}

	public void RunSelf (bool self)
	{
		runself = self;
	}
	
	void FixedUpdate ()
	{
		if (!runself)
			return;

		FixedCall (Time.deltaTime);
	}

    public void FixedCall(float truetime)
    {
        if (runself)
        {
            // When running itself, it casts once per fixeddelay calls (one in five by default);
            // when driven from outside, it casts on every call.
            delayTimer++;
            if (delayTimer >= fixeddelay)
            {
                delayTimer = 0;

                DoRaycast();
            }
        }
        else
        {
            DoRaycast();
        }

        // Guns are turned on every call, even when no cast happened, so they follow the last
        // target point.
        if (wepslookat)
        {
            for (int i = 0; i < wep.Length; ++i)
            {
                wep[i].LookAtTarget(fcsTarget);
            }
        }
    }

	void OnDrawGizmos ()
	{
		if (!drawLine)
			return;

		Debug.DrawLine (aimLoc.position, fcsTarget.position, Color.green);
	}
}
