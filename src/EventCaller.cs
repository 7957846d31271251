/*
 * Relays parameterless calls to the assigned d_wep_Blade: attach and detach call AttachBlade with
 * true or false, and the three temperature methods set the matching BladeState.
 */
using UnityEngine;

public class EventCaller : MonoBehaviour {

    /// <summary>
    /// Must be assigned before any method runs, since every method uses it unchecked.
    /// </summary>
    public d_wep_Blade wb;

    public EventCaller() {
    }

    public void AttachBlade(){
        wb.AttachBlade(true);
    }
    public void DettachBlade(){
        wb.AttachBlade(false);
    }
    public void BladeReadied(){
        wb.BladeReadied();
    }
    public void BladeReadying(){
        wb.BladeReadying();
    }
    public void BladeCold(){
        wb.SetBladeState(d_wep_Blade.BladeState.cold);
    }
    public void BladeWarm(){
        wb.SetBladeState(d_wep_Blade.BladeState.warm);
    }
    public void BladeHot(){
        wb.SetBladeState(d_wep_Blade.BladeState.hot);
    }

}
