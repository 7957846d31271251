/*
 * Drives a truck with two rocket guns. Unless stunned, FixedUpdate moves the body from lsx and lsy
 * and aims the turret from rsx and rsy, and Update fires both guns together on bumpR. Die hides
 * the object after an explosion, and Respawn reactivates it.
 */
using UnityEngine;

public class c_Truck : ControlledObj {

    public d_Materiel materiel;

    float clampedSubrot = 0.0f;
    public Transform mainrot;
    public float turretRotSpeed;

    public Transform subrot;
    public float minRot;
    public float maxRot;


    public d_wep_Gun rk1;
    public d_wep_Gun rk2;

    public GameObject explosion;

    public float velomod = 0.5f;
    public float moveSpeed = 5f;
    public float baseRotSpeed = 60f;

    void OnEnable()
    {
        LinkToDamageDealer();
        stunned = false;
    }

    void Awake() {
        rgbdy = GetComponent<Rigidbody>();
        materiel = GetComponentInChildren<d_Materiel>();
        d_wep_Gun[] g = GetComponentsInChildren<d_wep_Gun>();
        rk1 = g[0];
        rk2 = g[1];
        rk1.velomod = rk2.velomod = velomod;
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

        MoveTruck();

        RotateTurret();
    }

    public override void GetShocked(float shockDuration) {
        base.GetShocked(shockDuration);

        rk1.triggersDown = rk2.triggersDown = false;
    }

    void MoveTruck() {
        // Turning is scaled by lsy, so the truck turns only while moving and steering reverses
        // when backing. With the default rate, lsx 1 at lsy 0.5 gives 30 degrees per second, and
        // at lsy -0.5 it gives -30.
        rgbdy.MoveRotation(rgbdy.rotation * Quaternion.Euler(Vector3.up * baseRotSpeed * lsx * Time.deltaTime * lsy));
        rgbdy.MovePosition(transform.position + transform.forward * lsy * moveSpeed * Time.deltaTime);
    }

    void RotateTurret() {

        mainrot.Rotate(Vector3.up * turretRotSpeed * rsx * Time.deltaTime);

        clampedSubrot += turretRotSpeed * Time.deltaTime * -rsy;
        // As in the tank, maxRot is the lower clamp bound and minRot the upper.
        clampedSubrot = Mathf.Clamp(clampedSubrot, maxRot, minRot);
        subrot.localEulerAngles = new Vector3(clampedSubrot, 0, 0);
    }

    void Update() {
        if (!stunned)
        {
            rk1.triggersDown = rk2.triggersDown = bumpR;
        }
    }

    public override void Die() {
        if (dead)
            return;
        dead = true;

        Instantiate(explosion, transform.position, transform.rotation);

        gameObject.SetActive(false);

        // This runs after deactivation, and includeInactive lets the lookup still find the
        // component.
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
