/*
 * Base weapon that tracks its selection and trigger state, shows text and chamber state through
 * its owner's UI, and points itself at a target. ReloadAction and ResetWep do nothing here.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
    public string wepName;
    public string wepState;
    internal bool selected;
    public bool triggersDown;
    internal bool releasedTrigger;
    public bool fullAuto;
    public bool rechambered;
        
    public DamageDealer myDamageDealer;
    public virtual void wepSetActive (bool active)
    {
        selected = active;
        // A deselected weapon drops its trigger, so it cannot keep firing while hidden.
        if (!active)
        {
            triggersDown = false;
        }
        releasedTrigger = true;
        // The chamber indicator is updated only when the owning DamageDealer is a
        // p_playerController.
        if (myDamageDealer is p_playerController)
        {
            myDamageDealer.UIandCam.ToggleChambered(rechambered);
        }
    }
    public virtual void wepUpdateString(string s)
    {
        myDamageDealer.UIandCam.weptext.text = s;
    }
    public virtual void LookAtTarget(Transform target)
    {
        transform.LookAt(target);
    }
    public virtual void ReloadAction()
    {

    }
    public virtual void ResetWep()
    {

    }
}
