/*
 * Drives a mech from the ControlledObj inputs. Update passes the stick values and A to the m_Mech
 * mover and bumpR to the selected weapon. FixedUpdate caps upward velocity, pitches the aim
 * object, drains fuel and swings the optional shield. Button taps switch weapons, views, the light
 * and the shield, and HoldSelect picks the alternate action. Die freezes the mech and spawns a
 * physics ragdoll copy, and Respawn undoes the freeze and heals every child d_Materiel.
 */
using Assets.MultiAudioListener;
using UnityEngine.UI;
using UnityEngine;

[SelectionBase]
public class c_Mech : ControlledObj {

    public enum View { drone, cockpit, dead };

    WeaponSelector wepSelector;
    d_Materiel materiel;
    m_Mech mechMover;
    p_playerController pc;

    public GameObject[] overhullplates;

    public GameObject directionalLight;

    [Header("Shield Settings")]
    public float shieldMoveRate = 45f;
    int shieldout = 90;
    int shieldin = -50;
    /// <summary>
    /// shieldOughtBeActive is the requested state. shieldSet turns true once the swing reaches its
    /// limit, which stops FixedUpdate from calling MoveShield.
    /// </summary>
    public bool shieldOughtBeActive = false;
    public bool shieldSet = false;
    public Transform shieldMount;
    public Transform legShield;
    Vector3 legShieldDown = new Vector3(0, -1, -0.8f);
    float currShieldAngle = -50;

    /// <summary>
    /// Unmodified mover top speed and turn rate, captured in Awake so SetMechMoverSpeeds can
    /// restore them after quartering.
    /// </summary>
    float mechmoverSpeed, mechmoverTurn;
    float speedReduc;

    public Transform MortarMount;
    public float mortarMinRot = -90;
    public float mortarMaxRot = 90;
    public float mortarangle = 0;

    public GameObject warning;
    public Transform maxrange;
    public Transform minrange;

    public Transform blastzone;

    public View view = View.drone;
    View storedview;
    Transform subrot;

    public Transform rotObjdrone;
    public Transform droneloc;
    public Transform rotObjcockpit;
    public Transform cockpitloc;
    public Transform deadrotObj;

    public int fueldrain = 1;
    bool useFuel;
    float movemod;

    float clampedSubrot = 0.0f;
    public float toodangfast = 3f;
    public float minRot = -90f;
    public float maxRot = 90f;

    public GameObject smoke;
    public GameObject deathsplosion;

    public GameObject ragdollRoot;
    public GameObject[] onDestruct;

    void OnEnable()
    {
        LinkToDamageDealer();

        // Only shield-equipped mechs relink their other child materiels, inactive ones too, to
        // this damage dealer and heal them. The main materiel cached in Awake is skipped.
        if (shieldMount)
        {
            foreach(d_Materiel mat in GetComponentsInChildren<d_Materiel>(true))
            {
                if (mat == materiel)
                    continue;

                mat.thisMaterielDamageDealer = dd;
                mat.FullHealth();
            }
        }

        if (dead) Respawn();

        stunned = false;
    }

    void Awake() {
        rgbdy = GetComponent<Rigidbody>();
        wepSelector = GetComponentInChildren<WeaponSelector>();

        for (int i = 0; i < overhullplates.Length; i++)
        {
            overhullplates[i].SetActive(false);
        }

        materiel = GetComponentInChildren<d_Materiel>();
        mechMover = GetComponentInChildren<m_Mech>();

        // pc is still unassigned at this point, so this first SwitchView sets the camera and aim
        // but never notifies the player controller.
        SwitchView(view);
        pc = GetComponentInParent<p_playerController>();
        dd = GetComponentInParent<DamageDealer>();
        mechmoverSpeed = mechMover.topSpeedH;
        mechmoverTurn = mechMover.turnRate;
    }

    public override void TapA()
    {
        if (dead)
            return;
        if (HoldSelect)
        {
            ToggleLight();
            return;
        }

        if (shieldMount) ToggleShield();
        else mechMover.SetLocalImpulseVelo();
    }

    public override void TapY()
    {
        if (!HoldSelect)
            wepSelector.SwitchWep(true);
    }

    public override void TapX()
    {
        if (!HoldSelect)
            wepSelector.selectedWep.ReloadAction();
    }

    public override void TapRB()
    {

    }

    public override void TapLB()
    {

    }

    public override void TapDPadU()
    {
        // Without Select the D-pad picks weapon slots: up 0, right 1, left 2 and down 3. With
        // Select, up and down pick the cockpit and drone views.
        if (!HoldSelect)
            wepSelector.SwitchWep(0);
        else
            SwitchView(View.cockpit);
    }

    public override void TapDPadD()
    {
        if (!HoldSelect)
            wepSelector.SwitchWep(3);
        else
            SwitchView(View.drone);
    }

    public override void TapDPadL()
    {
        if (!HoldSelect)
            wepSelector.SwitchWep(2);
    }


    public override void TapDPadR()
    {
        if (!HoldSelect)
            wepSelector.SwitchWep(1);
    }

    void ToggleLight()
    {
        if (directionalLight) directionalLight.SetActive(!directionalLight.activeSelf);
    }

    public void MoveShield()
    {

        // The angle moves by shieldMoveRate degrees per second without clamping, so it can end up
        // to one step past the limit. With the defaults a full swing from -50 to 90 takes 140 / 45
        // ≈ 3.1 s.
        if (shieldOughtBeActive)
        {
            currShieldAngle += Time.deltaTime * shieldMoveRate;
            if (currShieldAngle >= shieldout)
            {
                // Once deployed, shieldSet halts further swinging, the leg shield drops to its
                // offset and the mover runs at quarter speed.
                shieldSet = true;
                legShield.localPosition = legShieldDown;
                SetMechMoverSpeeds(false);
            }
        }
        else
        {
            currShieldAngle -= Time.deltaTime * shieldMoveRate;
            if (currShieldAngle <= shieldin)
            {
                shieldSet = true;
                SetMechMoverSpeeds(true);
            }
        }

        shieldMount.localEulerAngles = Vector3.up * currShieldAngle;
    }

    public void ToggleShield()
    {
        shieldOughtBeActive = !shieldOughtBeActive;
        if (shieldOughtBeActive)
        {
            if (wepSelector.wepNum == 3)
                wepSelector.SwitchToWep(1);
        }
        else
        {
            // Lowering restores the leg shield and full speed at once, before the mount has swung
            // back. Clearing shieldSet below restarts MoveShield in FixedUpdate.
            legShield.localPosition = Vector3.zero;
            SetMechMoverSpeeds(true);
        }

        shieldSet = false;
    }

    void SetMechMoverSpeeds(bool fullspeed)
    {
        if(!fullspeed)
        {
            // Sets a quarter of the cached values, so a top speed of 8 becomes 2. RotateV reads
            // turnRate, so aim pitching slows as well.
            mechMover.topSpeedH = mechmoverSpeed / 4;
            mechMover.turnRate = mechmoverTurn / 4;
        }
        else
        {
            mechMover.topSpeedH = mechmoverSpeed;
            mechMover.turnRate = mechmoverTurn;
        }
    }

    public void EquipMortars(bool equipped)
    {
        if (!warning) return;

        if(equipped)
        {
            warning.SetActive(true);
        }
        else
        {
            warning.SetActive(false);
        }
    }

    public void SetMortarAngle()
    {
        // Mathf.Lerp clamps rt to 0..1, so with the defaults rt 0.5 gives 0 degrees. The warning
        // marker sits the same fraction of the way from minrange to maxrange.
        mortarangle = Mathf.Lerp(mortarMinRot, mortarMaxRot, rt);

        MortarMount.localEulerAngles = new Vector3(mortarangle,0,0);

        warning.transform.position = Vector3.Lerp(minrange.position, maxrange.position, rt);
    }

    void Update()
    {
        if (stunned)
            return;

        // While Select is held the weapon never fires, whatever bumpR says.
        if (HoldSelect)
            wepSelector.selectedWep.triggersDown = false;
        else
            wepSelector.selectedWep.triggersDown = bumpR;

        // With fuel use on and the tank empty, the mover gets no stick input. The mech stops
        // walking but can still aim and fire.
        if (useFuel && fuel <= 0) 
            mechMover.lsx = mechMover.lsy = 0;
        else
        {
            mechMover.lsy = lsy;
            mechMover.lsx = lsx;
        }

        mechMover.Aheld = A;
    }
    

    /// <summary>
    /// Drone and cockpit views reparent the camera mount with a zeroed local pose, set the pitch
    /// object and the weapon aim source, and record the view. The dead view only moves the camera
    /// and zeroes both pitch objects, leaving view and subrot as they were.
    /// </summary>
    public void SwitchView(View newview)
    {
        if (newview == View.drone)
        {
            subrot = rotObjdrone;
            camMount.SetParent(droneloc);
            camMount.localEulerAngles = camMount.localPosition = Vector3.zero;
            view = storedview = View.drone;
            wepSelector.aimLoc = rotObjdrone;
            if (pc != null)
                pc.SwitchView(false);
        }
        else if (newview == View.cockpit)
        {
            subrot = rotObjcockpit;
            camMount.SetParent(cockpitloc);
            camMount.localEulerAngles = camMount.localPosition = Vector3.zero;
            view = storedview = View.cockpit;
            wepSelector.aimLoc = rotObjcockpit;
            if (pc != null)
                pc.SwitchView(true);
        }
        else if(newview == View.dead)
        {
            camMount.SetParent(deadrotObj);
            rotObjdrone.localEulerAngles = rotObjcockpit.localEulerAngles = Vector3.zero;
            if (pc != null)
                pc.SwitchView(false);
        }
    }

    public void FixedUpdate()
    {
        // Upward speed above toodangfast is zeroed, not reduced. With the default 3, an upward 4
        // becomes 0 while 2.9 is kept.
        if (rgbdy.velocity.y > toodangfast)
            rgbdy.velocity = new Vector3(rgbdy.velocity.x, 0, rgbdy.velocity.z);

        if (stunned)
        {
            HandleShock();
            return;
        }

        RotateV();

        mechMover.rsx = rsx;

        if (g_GameManager.gm) useFuel = g_GameManager.gm.fuelusemod == 0 ? false : true;

        if (!dead && useFuel)
        {
            movemod = Mathf.Clamp01(new Vector2(lsx, lsy).magnitude);
            // Drain per second is fueldrain * fuelusemod * (1 + movemod), where the stick
            // magnitude is clamped to 1. With fueldrain 1 and modifier 1, idle burns 1 per second
            // and full stick burns 2; fuel is then floored at 0.
            fuel -= (fueldrain * g_GameManager.gm.fuelusemod + fueldrain * (movemod * g_GameManager.gm.fuelusemod)) * Time.deltaTime;
            if (fuel < 0) fuel = 0;
        }

        if (shieldMount && !shieldSet) MoveShield();
    }

    public override void GetShocked(float shockDuration) {
        base.GetShocked(shockDuration);
		
        // Update and FixedUpdate return early while stunned, so triggers and mover input are
        // cleared here once; otherwise the last held values would stay in force.
        for(int i=0;i<wepSelector.wep.Length;i++) {
            wepSelector.wep[i].triggersDown = false;
        }
		
        mechMover.lsx = mechMover.lsy = 0;
        mechMover.rsx = 0;
    }

    public void RotateV() {
        // Pitch accumulates from -rsy at the mover's turn rate and is clamped to minRot..maxRot.
        clampedSubrot += mechMover.turnRate * Time.deltaTime * -rsy;
        clampedSubrot = Mathf.Clamp(clampedSubrot, minRot, maxRot);
        subrot.localEulerAngles = new Vector3(clampedSubrot, 0, 0);
        if(MortarMount) SetMortarAngle();
    }

    public override void ReflectDamage(d_Materiel m)
    {
        //render the overhull plates!
        if(m.hull > m.maxhull)
        {
            // Each whole unit of hull above maxhull shows one more plate. Hull 150 of 100 gives hp
            // 0.5, showing plate 0 only, and hull 220 gives 1.2, showing plates 0 and 1.
            float hp = (m.hull / m.maxhull) - 1;
            for (int i = 0; i < overhullplates.Length; i++)
            {
                overhullplates[i].SetActive(hp >= i);
            }
        }
        else
        {
            for (int i = 0; i < overhullplates.Length; i++)
            {
                overhullplates[i].SetActive(false);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        p_Boon b;
        if ((b = other.gameObject.GetComponent<p_Boon>()) != null)
        {
            pickupBoon(b);
        }
    }

    public override void Die()
    {
        if (dead)
            return;
        dead = true;

        // The mech stays active but kinematic, and only the onDestruct objects are hidden.
        rgbdy.isKinematic = true;

        foreach (GameObject g in onDestruct)
            g.gameObject.SetActive(false);

        dd.YouDied();

        rsx = 0;

        GameObject newbomb;
        newbomb = Instantiate(deathsplosion);
        newbomb.transform.position = transform.position;

        GetComponentInChildren<p_DropOnDeath>(true).DropOnDeath();

        if(directionalLight)
            directionalLight.SetActive(false);

        // The ragdoll is a fresh root object holding a world-space copy of ragdollRoot. It becomes
        // a free physics body with its sound, animation and event objects stripped.
        Transform ragdolbody = new GameObject().transform;

        ragdolbody.name = dd.ddName + "Ragdoll";

        GameObject newroot = Mimic(ragdollRoot, ragdolbody);

        foreach (Rigidbody rb in ragdolbody.GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = false;
            rb.useGravity = true;
            rb.velocity = rb.angularVelocity = Vector3.zero;
        }

        foreach (Collider c in ragdolbody.GetComponentsInChildren<Collider>())
        {
            c.enabled = true;
        }

        foreach (MultiAudioSource a in ragdolbody.GetComponentsInChildren<MultiAudioSource>(true))
            Destroy(a.gameObject);
        Destroy(ragdolbody.GetComponentInChildren<Animator>());
        Destroy(ragdolbody.GetComponentInChildren<EventCaller>());

        // The added d_Materiel and buckstop let lookups that search for them, as Blinding does,
        // find the ragdoll. scoreable is off.
        d_Materiel rootmat = newroot.AddComponent<d_Materiel>();
        rootmat.scoreable = false;
        rootmat.rootObj = ragdolbody.gameObject;

        newroot.AddComponent<buckstop>();

        foreach (DestroyOnRagdoll d in ragdolbody.GetComponentsInChildren<DestroyOnRagdoll>(true))
            Destroy(d.gameObject);

        // A copy of the mech's p_DropOnDeath sits on the ragdoll root, centred on it, with
        // drophealth set.
        p_DropOnDeath rootpod = Instantiate(GetComponentInChildren<p_DropOnDeath>(true),newroot.transform);
        rootpod.gameObject.transform.localPosition = Vector3.zero;
        rootpod.drophealth = true;

        Instantiate(smoke, newroot.transform);

        //armor
        if (shieldMount)
        {
            shieldOughtBeActive = false;
            shieldSet = true;
            SetMechMoverSpeeds(true);
            currShieldAngle = shieldin;
            shieldMount.localEulerAngles = Vector3.up * currShieldAngle;
            legShield.localPosition = Vector3.zero;
        }

        //mortars
        if (warning)
        {
            warning.SetActive(false);
        }
    }

    GameObject Mimic(GameObject orig, Transform parent)
    {
        GameObject rtn = Instantiate(orig, parent);
        rtn.transform.position = orig.transform.position;
        // lossyScale becomes local scale so the copy keeps its world size under the new parent.
        rtn.transform.localScale = orig.transform.lossyScale;
        rtn.transform.rotation = orig.transform.rotation;
        return rtn;
    }

    public override void Respawn()
    {
        dead = false;
        rgbdy.isKinematic = false;
        foreach (GameObject g in onDestruct)
            g.gameObject.SetActive(true);
        dd.YouRespawned();
        materiel.FullHealth();
        wepSelector.ResetAllWeps();
        g_GameManager.gm.rules.Respawn(transform);

        // Every child materiel is healed as well, inactive ones included.
        foreach(d_Materiel m in GetComponentsInChildren<d_Materiel>(true)) m.FullHealth();

        if (warning)
        {
            EquipMortars(true);
        }
    }

    public void pickupBoon(p_Boon b) 
	
	{
		//only pickup if you need to
		if(b.oftype == p_Boon.BoonType.ammo) 
		{
			// Ammo is taken only when the selected weapon is a d_wep_Gun; otherwise the boon is
			// left in place.
			if(wepSelector.selectedWep is d_wep_Gun)
				((d_wep_Gun)wepSelector.selectedWep).AddBoon(b.val);
			else
				return;
		}
		else if(b.oftype == p_Boon.BoonType.armor) 
		{
            float playerhullmod = dd is p_playerController ? g_GameManager.gm.playerHullMod : g_GameManager.gm.nonPlayerHullMod;
            // Armor is refused once hull reaches maxhull times the player or non-player hull
            // modifier. For example, maxhull 100 with modifier 2 accepts armor until hull reaches
            // 200.
            if (materiel.hull >= materiel.maxhull * playerhullmod){
				return;
			}
            materiel.AddBoon(b.val);
        }

        if (b.oftype == p_Boon.BoonType.fuel)
        {
            fuel += b.val;
        }

        // Deactivating first hides the boon at once, since Destroy takes effect only at the end of
        // the frame.
        b.gameObject.SetActive(false);
		Destroy(b.gameObject);

	}

}
