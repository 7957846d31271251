/*
 * Adds nothing to Weapon; d_wep_Blade and d_wep_Cable derive from it.
 */
using UnityEngine;

public class d_wep_Melee : Weapon {

}
