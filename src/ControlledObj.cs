/*
 * Holds the stick, trigger and button state that a controlling DamageDealer writes into it each
 * frame, and offers virtual hooks for button taps, damage, death and respawn that subclasses
 * override. Every hook is empty in this class. LinkToDamageDealer registers the object with the
 * nearest DamageDealer above it. GetShocked starts a stun that clears the stored input, and
 * HandleShock counts it down; when the stun ends on a player-controlled object, HandleShock tells
 * the player's UI to fade out its black screen.
 */
using UnityEngine;

public class ControlledObj : MonoBehaviour {

    public DamageDealer dd;

    public Transform paintableBase;

    public Rigidbody rgbdy;

    public float lsy;
    public float lsx;
    public float rsy;
    public float rsx;
    public float rt;
    public float lt;
    public bool bumpR;
    public bool bumpL;
    public bool A;
    public bool HoldSelect;

    public bool stunned;
    public float shockduration;

    public Transform camMount;

    public string currSpeedAsString;

    public bool dead;

    public float fuel = 100f;

    /// <summary>
    /// Searches this object and its parents for a DamageDealer and, if one is found, hands this
    /// object to it. With none found, nothing is linked and dd stays null.
    /// </summary>
    virtual public void LinkToDamageDealer()
    {
        dd = GetComponentInParent<DamageDealer>();
        if (dd != null)
        {
            dd.LinkControlledObject(this);
        }
    }

    public virtual void TapA()
    {

    }

    public virtual void TapY()
    {

    }

    public virtual void TapX()
    {

    }

    public virtual void TapRB()
    {

    }

    public virtual void TapLB()
    {

    }

    public virtual void TapDPadU()
    {

    }

    public virtual void TapDPadD()
    {

    }

    public virtual void TapDPadL()
    {

    }

    public virtual void TapDPadR()
    {

    }

    public virtual void ReflectDamage(d_Materiel m)
    {
    }

    public virtual void Die()
    {
    }

    public virtual void Respawn()
    {

    }
    /// <summary>
    /// A stun on an object that is not driven by a p_playerController lasts this many times longer;
    /// for example, 0.5 s becomes 1.5 s.
    /// </summary>
    float shockmulti = 3;
    public virtual void GetShocked(float shockDuration)
    {
        if (!(dd is p_playerController))
        {
            shockDuration *= shockmulti;
        }
        stunned = true;
        shockduration = shockDuration;
        // Zeroing the input stops the object acting on the last stick and trigger values it was
        // given before the stun.
        lsy = lsx = rsy = rsx = lt = rt = 0f;
        bumpL = bumpR = A = false;
    }

    /// <summary>
    /// Subtracts frame time from the remaining stun, so the stun only ends if this is called every
    /// frame. Only a player-controlled object notifies its UI when the stun ends.
    /// </summary>
    public virtual void HandleShock()
    {
        if (stunned)
        {
            shockduration -= Time.deltaTime;
            if(shockduration <= 0)
            {
                stunned = false;
                if (dd is p_playerController)
                {
                    dd.UIandCam.Unshock();
                }
            }
        }
    }
}
