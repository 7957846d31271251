/*
 * Holds the hull points of a unit or sub-part, turns incoming d_antiMateriel hits into damage and
 * handles death. materielTakeDamage divides basehull by a per-type hits-to-kill count and scales
 * it by the game manager's damagemod and the hit's multiplier. It then reports the change to the
 * owning DamageDealer and the game manager, and calls Die once hull drops below 1. Die either
 * hides a sub-part and tells its battleship, or hands death to the ControlledObj. OnEnable refills
 * the hull and announces the object through the static TherIsMat delegate, and Start announces it
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class d_Materiel : MonoBehaviour
{
    public delegate void MaterielIsBorn(d_Materiel mat);
    /// <summary>
    /// This delegate is static and shared by all instances. Listeners hear each materiel in
    /// OnEnable and again in Start, so they get a first spawn twice.
    /// </summary>
    public static MaterielIsBorn TherIsMat;

    public enum SubObjectType { engine, gun }

    public int basehull = 100, maxhull = 100;
    public float hull;
    /// <summary>
    /// Falling below y -60 makes FixedUpdate kill the object outright.
    /// </summary>
    int killHeight = -60;

    /// <summary>
    /// How many hits of each kind empty basehull when both the damage and hit multipliers are 1.
    /// </summary>
    public float bulletstokill = 50;
    public float cannontokill = 2.22f;
    public float rocketstokill = 6;
    public float bladesecondstokill = 3;

    public GameObject rootObj;
    public Transform camrotateondeath;
    public DamageDealer thisMaterielDamageDealer;
    public ControlledObj co;
    public List<ObraRelHealthDisplay> healthbars = new List<ObraRelHealthDisplay>();
    public float subobjHealthAsPercent = 6.666f;
    public bool dead;
    public bool subobj;
    public bool scoreable;
    public SubObjectType subObjectType;

    public c_Battleship bs;
    public GameObject smokin;

    public float hullmulti = 1;
    public bool invuln;
    #region Init
    void Awake()
    {
        co = GetComponentInParent<ControlledObj>();

        bs = GetComponentInParent<c_Battleship>();
        if (smokin)
        {
            smokin.SetActive(false);
        }
    }

    void OnEnable()
    {
        FullHealth();

        if (TherIsMat != null)
        {
            TherIsMat(this);
        }
    }

    private void Start()
    {
        if (TherIsMat != null)
        {
            TherIsMat(this);
        }
    }
    #endregion

    #region Damage Taken
    void FixedUpdate()
    {
        if (transform.position.y < killHeight)
        {
            InstaKill();
        }
    }
    public void materielTakeDamage(d_antiMateriel am)
    {
        
        if (dead)
        {
            return;
        }

        // Hits from the object's own dealer are ignored except explosions, so a unit can be hurt
        // by its own blasts but not by its own bullets.
        if (am.damagedealer == thisMaterielDamageDealer && am.type != d_antiMateriel.projType.explosion)
        {
            return;
        }

        if (invuln)
        {
            // Invulnerable targets still report a hit, with zero damage.
            g_GameManager.gm.RecordDamage(am.damagedealer, this, am.type,0, hull < 1);
            return;
        }
        float dmgmult = g_GameManager.gm.damagemod;
        float dmg = 0;
        switch (am.type)
        {
            case (d_antiMateriel.projType.bullet):
                // With basehull 100, bulletstokill 50, damagemod 1 and multiplier 1, a bullet does
                // 2. Pellets then do 3, a cannon about 45 and an explosion about 33.
                dmg = (basehull / bulletstokill) * dmgmult * am.multiplier;
                break;
            case (d_antiMateriel.projType.pellet):
                dmg = (basehull / bulletstokill) * dmgmult * am.multiplier * 1.5f;
                break;
            case (d_antiMateriel.projType.cannon):
                dmg = (basehull / cannontokill) * dmgmult * am.multiplier;
                break;
            case (d_antiMateriel.projType.rocket):
                dmg = (basehull / rocketstokill) * dmgmult * am.multiplier;
                break;
            case (d_antiMateriel.projType.explosion):
                dmg = (basehull / rocketstokill) * dmgmult * am.multiplier * 2;
                break;
            case (d_antiMateriel.projType.hvyRocket):
                dmg = (basehull / rocketstokill) * dmgmult * am.multiplier * 2;
                break;
            case (d_antiMateriel.projType.knife):
                if (am.damagedealer.materiel != this)
                {
                    if (!g_GameManager.gm.meleeinstakill)
                    {
                        // Blades deal damage per second of contact: each call is scaled by the
                        // frame time, so bladesecondstokill seconds of overlap empty basehull. A
                        // blade touching its own owner does nothing.
                        dmg = (basehull / bladesecondstokill) * dmgmult * am.multiplier * Time.deltaTime;
                    }
                    else
                    {
                        dmg = 999;
                    }
                }
                break;
        }
        // Damage is scaled by basehull, but hull starts at maxhull times hullmulti. With equal
        // base and max and hullmulti 2, the object takes twice as many hits.
        hull -= dmg;
        
        if (thisMaterielDamageDealer != null)
        {
            if (!subobj)
            {
                // Only whole units notify their dealer of each hit; sub-parts skip it.
                thisMaterielDamageDealer.callMaterielChange(this);
            }
            if (hull < 1)
            {
                Die();
            }
            g_GameManager.gm.RecordDamage(am.damagedealer, this, am.type, dmg,hull<1);
        }
        else
        {

            if (hull < 1)
            {
                Die();
            }
            g_GameManager.gm.RecordDamage(am.damagedealer, this, am.type, dmg, hull < 1);
        }

        if (hull < 1)
        {
            if (scoreable && am != null)
            {
                if (am.damagedealer != null && thisMaterielDamageDealer != null)
                {
                    // The attacker gets kill credit, and the flag is true when both sides share a
                    // faction.
                    am.damagedealer.YouKilled(am.damagedealer.faction == thisMaterielDamageDealer.faction);
                }
            }
        }
        
        UpdateGlobalHealthbars();
    }

    void UpdateGlobalHealthbars()
    {
        for (int i = 0; i < healthbars.Count; i++)
        {
            healthbars[i].UpdateHealthBarFillAmount();
        }
    }

    //clear references to the healthbar on death if  they have not already been cleared
    public void OnDestroy()
    {
        for (int i = 0; i < healthbars.Count; i++)
        {
            healthbars[i].UpdateExistence();
        }
    }

	public void materielTakeDirectDamage(float percent)
	{
        hull -= percent;
        if (hull < 1)
        {
            Die();
        }
        UpdateGlobalHealthbars();
    }

    void Die()
    {
        dead = true;
        Quaternion rot = Quaternion.FromToRotation(Vector3.up, Vector3.up);
        if (subobj)
        {          
            if (smokin)
            {
                smokin.SetActive(true);
            }
            // A destroyed sub-part is hidden rather than destroyed, so FullHealth can show it
            // again.
            if (rootObj)
            {
                rootObj.SetActive(false);
            }

            if (bs)
            {
                bs.PartDestruct(this);
            }
        }
        else
        {
            if (co != null)
            {
                // Whole units leave death handling to their ControlledObj; objects without one
                // lose their root.
                co.Die();
            }
            else
            {
                Destroy(rootObj);
            }
        }
    }

    bool quitted = false;

	private void OnDisable()
	{
        if (quitted)
        {
            return;
        }
        // A sub-part switched off while alive counts as destroyed, except during application quit.
        if (subobj && !dead)
		{
            Die();
		}
	}

	public void InstaKill()
    {
        hull = 0;
        Die();
    }
    #endregion
    #region Globals
    public void FullHealth()
    {
        if (co != null && g_GameManager.gm != null)
        {
            // Players and everyone else get separate hull multipliers from the game manager.
            hullmulti = co.dd is p_playerController ? g_GameManager.gm.playerHullMod : g_GameManager.gm.nonPlayerHullMod;
        }
        hull = hullmulti*maxhull;
        
        if (thisMaterielDamageDealer != null)
        {
            thisMaterielDamageDealer.callMaterielChange(this);
        }
        dead = false;
        if (smokin)
        {
            smokin.SetActive(false);
        }
        if (rootObj)
        {
            rootObj.SetActive(true);
        }
        gameObject.SetActive(true);
        UpdateGlobalHealthbars();
    }

    public void AddBoon(int i)
    {
        hull += i;
        if (co != null && g_GameManager.gm != null)
        {
            hullmulti = co.dd is p_playerController ? g_GameManager.gm.playerHullMod : g_GameManager.gm.nonPlayerHullMod;
        }
        // Healing is clamped to the current maximum: with maxhull 100, hullmulti 1.5, hull 140 and
        // a boon of 20, hull ends at 150.
        float max = maxhull * hullmulti;
        
        if (hull > max)
        {
            hull = max;
        }

        // This line expects thisMaterielDamageDealer to be set, unlike the damage path, which
        // checks it.
        thisMaterielDamageDealer.callMaterielChange(this);
        UpdateGlobalHealthbars();
    }
	#endregion

	private void OnApplicationQuit()
	{
		quitted = true;
	}
}
