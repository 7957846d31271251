/*
 * Keeps one active weapon out of the wep array and switches it with keys. It passes the fire and
 * reload inputs to that weapon, and each physics step aims every weapon and sub-weapon at the
 * inherited fcsTarget. Switching can also equip mortars and swap which of two guns, saiga and
 * groza, is held and which hangs at stowage.
 */
using UnityEngine;
using Assets.MultiAudioListener;

public class WeaponSelector : FCSRoot
{
    public bool drawLine = true;
    public Weapon selectedWep;
    public Weapon[] wep;    
    public int wepNum;
    MultiAudioSource audiosource;
    public c_Mech cmech;
    bool usekey;
    public Transform[] subwep;
    GameObject newwep;
    public bool hasMortars;
    public Transform stowage;
    public Transform saiga;
    Transform saigaLoc;
    public Transform groza;
    Transform grozaLoc;

    void Awake()
    {
        root = transform.root;
        audiosource = GetComponent<MultiAudioSource>();
        cmech = GetComponentInParent<c_Mech>();
        // When stowage is set, saiga and groza must be assigned. Their starting parents are saved
        // here so Stow can return each gun to its hand slot.
        if (stowage)
        {
            saigaLoc = saiga.parent;
            grozaLoc = groza.parent;
        }
        myDD = GetComponentInParent<DamageDealer>();
      
    }
    void Start()
    {
        InitWeps();
    }
    /// <summary>
    /// Deactivates every weapon and then activates index 0, so exactly one weapon is selected. An
    /// empty wep array fails here.
    /// </summary>
    void InitWeps()
    {
        for (int i = 0; i < wep.Length; i++)
        {
            wep[i].wepSetActive(false);
        }
        wepNum = 0;
        selectedWep = wep[wepNum];
        selectedWep.wepSetActive(true);
        if(stowage)
        {
            Stow(true);
        }
    }
    void OnGUI()
    {
        
    }
	void Update ()
	{
        // Update returns at once unless usekey is true, so no key is read until then.
        if (!usekey)
        {
            
            return;
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            SwitchWep(false);
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            SwitchWep(true);
        }
        
        // Keys 1 to 4 select indices 0 to 3. An index past the end of wep is ignored by SwitchWep.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            SwitchWep(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SwitchWep(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SwitchWep(2);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SwitchWep(3);
        }

        // The fire button's held state is copied every frame, so releasing it clears triggersDown.
        selectedWep.triggersDown = Input.GetButton("Fire1");               

        if(Input.GetKeyDown(KeyCode.X))
        {
            selectedWep.ReloadAction();
        }
	}
    void FixedUpdate()
    {
        // The raycast runs first so that all weapons aim at this step's target point.
        DoRaycast();
        for (int i = 0; i < wep.Length; i++)
        {
            wep[i].LookAtTarget(fcsTarget);
        }
        for (int i = 0; i < subwep.Length; i++)
        {
            subwep[i].LookAt(fcsTarget);
        }
    }
    void OnDrawGizmos()
    {
        if(drawLine)
        Debug.DrawLine(aimLoc.position, fcsTarget.position, Color.red);
    }
    /// <summary>
    /// Steps through the weapons with wrap-around. For example, with 4 weapons, up from 3 gives 0
    /// and down from 0 gives 3. An index that SwitchWep(int) refuses is stepped over, so wepNum
    /// keeps naming the selected weapon. The switch sound plays once, even when nothing changes.
    /// </summary>
    public void SwitchWep(bool up)
    {
        if(up)
        {
            wepNum++;
            if(wepNum>wep.Length-1)
            {
                wepNum = 0;
            }
        }
        else
        {
            wepNum--;
            if (wepNum < 0)
            {
                wepNum = wep.Length-1;
            }
        }        
        SwitchWep(wepNum);
        if (selectedWep != wep[wepNum])
        {
            SwitchWep(up);
            return;
        }
        audiosource.Play();
    }
    public void SwitchWep(int i)
    {
        if(i>=wep.Length)
        {
            return;
        }
        // Reselecting the current weapon does nothing.
        if(selectedWep != wep[i])
        {
            // Index 3 cannot be selected while cmech.shieldOughtBeActive is true.
            if(cmech.shieldOughtBeActive && i == 3)
            {
                return;
            }
            selectedWep.wepSetActive(false);
            wepNum = i;
            selectedWep = wep[wepNum];
            selectedWep.wepSetActive(true);
            if(hasMortars)
            {
                // Mortars are equipped only at index 0 or 4 and unequipped at every other index.
                if(wepNum==0 || wepNum == 4)
                {
                    cmech.EquipMortars(true);
                }
                else
                {
                    cmech.EquipMortars(false);
                }
            }
            if (stowage)
            {
                // Index 0 holds saiga and index 1 holds groza. Other indices leave both guns where
                // they are.
                if (wepNum == 0)
                {
                    Stow(true);
                }
                else if (wepNum == 1)
                {
                    Stow(false);
                }
            }
        }
    }
    /// <summary>
    /// Each weapon resets first, and then InitWeps puts the selection back to index 0.
    /// </summary>
    public void ResetAllWeps()
    {
        foreach (Weapon w in wep)
        {
            w.ResetWep();
        }
        InitWeps();
    }
    /// <summary>
    /// Unlike SwitchWep(int), this skips the bounds check, the shield rule and stowage, and mortars
    /// are only ever equipped here, for index 0.
    /// </summary>
    public void SwitchToWep(int newwep)
    {
        if (wepNum == newwep)
        {
            return;
        }
        selectedWep.wepSetActive(false);
        wepNum = newwep;
        selectedWep = wep[wepNum];
        selectedWep.wepSetActive(true);
        if (hasMortars)
        {
            if (newwep == 0)
            {
                cmech.EquipMortars(true);
            }
        }
    }
    /// <summary>
    /// true puts saiga back in its slot and groza on stowage. false does the reverse.
    /// </summary>
    void Stow(bool setprima)
    {
        if (setprima)
        {
            SetWepInPosition(saiga, saigaLoc);
            SetWepInPosition(groza, stowage);
        }
        else
        {
            SetWepInPosition(groza, grozaLoc);
            SetWepInPosition(saiga, stowage);
        }
    }
    void SetWepInPosition(Transform wep, Transform position)
    {
        wep.SetParent(position);
        // The chained assignment zeroes both the local position and the local rotation, so the gun
        // sits exactly at its new parent's origin.
        wep.localPosition = wep.localEulerAngles = Vector3.zero;
    }
}
