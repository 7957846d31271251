/*
 * Carries a hit's owner, kind and multiplier for d_Materiel to turn into damage. When active and
 * sustained, it also damages each d_Materiel under a buckstop whose collider stays inside its
 * trigger, once per physics step per collider.
 */
using UnityEngine;

public class d_antiMateriel : MonoBehaviour
{
    public DamageDealer damagedealer;

    public enum projType { bullet, cannon, rocket, knife,explosion,hvyRocket,pellet }
    public projType type;
    public float multiplier = 1;
    public bool sustained;
    public bool active = true;

    buckstop buckstop;
    d_Materiel m;
    private void OnTriggerStay(Collider other)
    {
        if (active)
        {
            if (sustained)
            {
                if ((buckstop = other.GetComponentInParent<buckstop>()) != null)
                {
                    if ((m = buckstop.GetComponentInChildren<d_Materiel>()) != null)
                    {
                        m.materielTakeDamage(this);
                    }
                }
            }
        }
	}

	private void OnTriggerEnter(Collider other)
	{
		
	}
}
