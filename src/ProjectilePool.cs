/*
 * Reuses projectile and casing GameObjects instead of creating and destroying them; callers reach
 * it through the static pool field. Pools are keyed by prefab name. PseudoInstantiate finds or
 * builds the pool, hands out a parked copy or a new one, then places and resets it. PseudoDestroy
 * strips the clone suffix from the name to find the same pool and parks the object under a
 * deactivated container. The timed PseudoDestroy queue is counted down in Update.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProjPool
{
    public GameObject proj;
    public int amountToInstantiate = 10;
    public List<GameObject> dormantProjs = new List<GameObject>();
    public List<GameObject> activeProjs = new List<GameObject>();
}

public class ProjectilePool : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake sets this. Later instances leave it alone and build no
    /// containers.
    /// </summary>
    public static ProjectilePool pool;
    internal Transform casings, liveProjs, inactProjs, liveEffects;

    public List<ProjPool> projPools = new List<ProjPool>();
    public List<ProjPool> createdProjPools = new List<ProjPool>();
    public Dictionary<string, ProjPool> projPoolsByString = new Dictionary<string, ProjPool>();
    public List<string> represent = new List<string>();
    public float standardInstantiationOfNonexistentProj = 10;

    private void Awake()
    {
        if (pool == null)
        {
            pool = this;
        }
        else
        {
            return;
        }

        GameObject noob = new GameObject();
        noob.transform.SetParent(transform);
        casings = noob.transform;
        noob.name = "Casings";

        noob = new GameObject();
        noob.transform.SetParent(transform);
        liveProjs = noob.transform;
        noob.name = "LiveProjectiles";

        noob = new GameObject();
        noob.transform.SetParent(transform);
        liveEffects = noob.transform;
        noob.name = "liveEffects";

        noob = new GameObject();
        noob.transform.SetParent(transform);
        inactProjs = noob.transform;
        noob.name = "InactiveProjectiles";
        // Children of an inactive parent are inactive in the hierarchy, so anything parked here
        // stops updating and rendering without its own active flag changing.
        noob.SetActive(false);

        for (int i =0; i < projPools.Count; i++)
        {
            PrewarmPool(projPools[i]);
        }
    }

    void PrewarmPool(ProjPool p)
    {
        if (p.proj)
        {
            // Dictionary.Add throws if two pools share a prefab name, so names must be unique
            // across projPools.
            projPoolsByString.Add(p.proj.name, p);
            represent.Add(p.proj.name + ", " + p);
            for (int i = 0; i < p.amountToInstantiate; i++)
            {
#pragma warning disable IDE0017 // Simplify object initialization
                GameObject g = Instantiate(p.proj, inactProjs);
#pragma warning restore IDE0017 // Simplify object initialization
                p.dormantProjs.Add(g);
            }
        }
    }

    GameObject ReturnProjFromPool(ProjPool p)
    {
        GameObject g;
        // Takes the oldest parked copy. When the pool is empty it grows by one unparented
        // Instantiate, which PseudoInstantiate then reparents.
        if (p.dormantProjs.Count > 0)
        {
            g = p.dormantProjs[0];
            p.dormantProjs.Remove(g);
        }
        else
        {
            g = Instantiate(p.proj);
        }
        p.activeProjs.Add(g);
        return g;
    }

    public GameObject PseudoInstantiate(GameObject g, Vector3 position, Quaternion rotation, bool projectile, DamageDealer damageDealer)
    {
        ProjPool p;
        // An unknown prefab gets a pool on first use, prewarmed with the default ten copies and
        // registered by name, so PseudoDestroy can later return its copies.
        if (!projPoolsByString.ContainsKey(g.name))
        {
            p = new ProjPool();
            p.proj = g;
            createdProjPools.Add(p);
            PrewarmPool(p);
        }
        else
        {
            p = projPoolsByString[g.name];
        }
        Transform targetLoc = projectile ? pool.liveProjs : pool.casings;
        GameObject returned = ReturnProjFromPool(p);
        returned.transform.position = position;
        returned.transform.rotation = rotation;
        returned.transform.SetParent(targetLoc);
        RaycastProjectile rayProj;
        if ((rayProj = returned.GetComponent<RaycastProjectile>()) != null)
        {
            // A null dealer leaves whatever dealer the pooled copy had from its last use.
            if (damageDealer)
            {
                rayProj.antiMateriel.damagedealer = damageDealer;
            }
            rayProj.Init();
        }

        Rigidbody rb;
        if ((rb = returned.GetComponent<Rigidbody>()) != null)
        {
            // Pooled bodies keep their old motion otherwise; zeroing both stops a reused casing
            // from moving off with its previous speed.
            rb.angularVelocity = rb.velocity = Vector3.zero;
        }

        return returned;
    }

    public void PseudoDestroy(GameObject g)
    {
        // Instantiate names copies after the prefab plus (Clone), so Shell(Clone) maps back to the
        // Shell pool.
        string q = g.name.Replace("(Clone)", "");
        if (!projPoolsByString.ContainsKey(q))
        {
            Debug.LogError("Attempting to destroy an object without a pool!");
            Destroy(g);
        }
        else
        {
            ProjPool p = projPoolsByString[q];
            p.activeProjs.Remove(g);
            p.dormantProjs.Add(g);
            g.transform.SetParent(pool.inactProjs);
        }

    }

    public List<DestroyObjOnDura> destroyObjs = new List<DestroyObjOnDura>();
    public class DestroyObjOnDura
    {
        public GameObject obj;
        public float dura;

        public DestroyObjOnDura(GameObject newObj, float newDura)
        {
            obj = newObj;
            dura = newDura;
        }
    }

	public void PseudoDestroy(GameObject g, float dura)
	{
        DestroyObjOnDura d = new DestroyObjOnDura(g, dura);
        destroyObjs.Add(d);
	}

	DestroyObjOnDura dO;
    private void Update()
    {
        // Walks backwards so that removing an expired entry does not shift the entries still to be
        // checked. The countdown uses frame time, so a dura of 0.5 at 60 fps expires after about
        // 30 frames.
        for (int i = destroyObjs.Count - 1; i >= 0; i--)
        {
            dO = destroyObjs[i];
            dO.dura -= Time.deltaTime;
            if (dO.dura <= 0)
            {
                pool.PseudoDestroy(dO.obj);
                destroyObjs.Remove(dO);
            }
        }
    }
}
