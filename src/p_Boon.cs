/*
 * Pickup data: a kind (armor, ammo or fuel) and an amount.
 */
using UnityEngine;

public class p_Boon : MonoBehaviour
{

    public enum BoonType { armor, ammo, fuel}

    public BoonType oftype;
    public int val;
}
