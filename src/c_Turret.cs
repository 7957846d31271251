/*
 * A stationary turret: FixedUpdate yaws mainrot from rsx and pitches subrot from rsy within the
 * clamp. Update sets every weapon in primaweps to follow bumpR. Die and Respawn hide and
 * reactivate the object.
 */
using UnityEngine;

public class c_Turret : ControlledObj {

    public d_Materiel materiel;

    public float clampedSubrot = 0.0f;
    public Transform mainrot;
    public Transform subrot;
    public float baseRotSpeed = 60f;
    public float turretRotSpeed = 60f;
    public float minRot = 90f;
    public float maxRot = -90f;

    public GameObject explosion;

    public float velomod = 0.5f;
    /// <summary>
    /// Nothing in this class fills the array, and Awake and Update dereference each entry, so every
    /// slot must be set.
    /// </summary>
    public d_wep_Gun[] primaweps = new d_wep_Gun[1];

    void OnEnable()
    {
        LinkToDamageDealer();
        stunned = false;
    }

    void Awake() {
        rgbdy = GetComponent<Rigidbody>();
        materiel = GetComponentInChildren<d_Materiel>();
        for (int i = 0; i < primaweps.Length; i++)
            primaweps[i].velomod = velomod;
    }

    void Start() {
        materiel.FullHealth();
    }

    void FixedUpdate() {

        if (stunned)
        {
            HandleShock();
            return;
        }

        RotateTurret();

    }

    public void RotateTurret() {

        mainrot.Rotate(Vector3.up * turretRotSpeed * rsx * Time.deltaTime);

        clampedSubrot += turretRotSpeed * Time.deltaTime * -rsy;
        // maxRot is the lower bound here; the defaults of -90 and 90 give a pitch range of -90..90
        // degrees.
        clampedSubrot = Mathf.Clamp(clampedSubrot, maxRot, minRot);
        subrot.localEulerAngles = new Vector3(clampedSubrot, 0, 0);
    }

    void Update() {

        // While stunned the triggers are cleared every frame, not just once in a shock handler.
        if (stunned)
        {
            for (int i = 0; i < primaweps.Length; i++)
                primaweps[i].triggersDown = false;
            return;
        }

        for (int i = 0; i < primaweps.Length; i++)
            primaweps[i].triggersDown = bumpR;
    }

    public override void Die()
    {
        if (dead)
            return;
        dead = true;

        Instantiate(explosion, transform.position, transform.rotation);

        gameObject.SetActive(false);

        GetComponentInChildren<p_DropOnDeath>(true).DropOnDeath();
    }

    public override void Respawn()
    {
        dead = false;
        rgbdy.isKinematic = false;
        dd.YouRespawned();
        materiel.FullHealth();
        g_GameManager.gm.rules.Respawn(transform);
        gameObject.SetActive(true);
    }
}
