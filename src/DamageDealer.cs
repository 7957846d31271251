/*
 * Base for anything that owns a controlled object and deals damage. It carries a display name, a
 * faction, an optional player UI and the materiel it controls, plus virtual event hooks for
 * weapon, materiel, kill, death, respawn and link changes. Only the weapon hook does anything
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageDealer : MonoBehaviour
{
    

    /// <summary>
    /// Returns the GameObject's name when ddName is null or empty; the setter writes ddName as
    /// given.
    /// </summary>
    internal string getddName
    {
        get
        {
            return string.IsNullOrEmpty(ddName) ? gameObject.name : ddName;
        }
        set
        {
            ddName = value;
        }
    }

    public string ddName;
    public string faction;

    public p_UIandCam UIandCam;
    public d_Materiel materiel;
    

    /// <summary>
    /// Writes the weapon's state string to the HUD only when a UI is assigned.
    /// </summary>
    public virtual void callWepChange(Weapon wep)
    {
        if (UIandCam)
        {
            UIandCam.weptext.text = wep.wepState;
        }
    }

    public virtual void callMaterielChange(d_Materiel d_Materiel)
    {

    }

    public virtual void YouKilled(bool friendlyfire)
    {

    }

    public virtual void YouDied()
    {

    }

    public virtual void YouRespawned()
    {

    }

    public virtual void LinkControlledObject(ControlledObj newco)
    {

    }

}
