/*
 * Drives a tank from the ControlledObj inputs. Unless stunned, FixedUpdate moves and turns the
 * body from lsx and lsy and aims the turret from rsx and rsy. Update maps bumpR and bumpL to the
 * two guns found in Awake. Die hides the tank after spawning an explosion, and Respawn reactivates
 * it, which reruns OnEnable.
 */
using UnityEngine;

public class c_Tank : ControlledObj {

    public d_Materiel materiel;
    Vector3 dir;

    float clampedSubrot = 0.0f;
    public Transform mainrot;
    public Transform subrot;
    public float minRot;
    public float maxRot;

    public d_wep_Gun cannon;
    public d_wep_Gun mg;

    public GameObject explosion;

    public float velomod = 0.5f;
    public float moveSpeed = 5f;
    public bool inheritturret = true;
    public float baseRotSpeed = 60f;
    public float turretRotSpeed = 60f;

    void OnEnable()
    {
        LinkToDamageDealer();
        stunned = false;
    }

    void Awake() {
        rgbdy = GetComponent<Rigidbody>();
        materiel = GetComponentInChildren<d_Materiel>();
        // The first two d_wep_Gun components in hierarchy order become cannon and mg; fewer than
        // two throws.
        d_wep_Gun[] g = GetComponentsInChildren<d_wep_Gun>();
        cannon = g[0];
        mg = g[1];
        cannon.velomod = mg.velomod = velomod;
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

        MoveTank();

        RotateTurret();
    }

    public override void GetShocked(float shockDuration) {
        base.GetShocked(shockDuration);
        cannon.triggersDown = mg.triggersDown = false;
    }

    void MoveTank() {
        Vector3 localinput = mainrot.InverseTransformDirection(lsx, lsy, 0);
        dir.z = lsy;
        dir.x = lsx;
        dir.y = 0;

        // With inheritturret, the stick vector is re-expressed through the body and turret pitch
        // rotations. Its x and z then overwrite lsx and lsy before steering.
        if (inheritturret)
        {
            dir = transform.InverseTransformDirection(dir);
            dir = subrot.transform.TransformDirection(dir);
        }

        lsy = dir.z;
        lsx = dir.x;

        // lsx turns the body at baseRotSpeed degrees per second and lsy drives along its forward
        // axis. For example, lsy 1 with moveSpeed 5 moves 5 units per second.
        rgbdy.MoveRotation(rgbdy.rotation * Quaternion.Euler(Vector3.up * baseRotSpeed * lsx * Time.deltaTime));

        rgbdy.MovePosition(transform.position + transform.forward * lsy * moveSpeed * Time.deltaTime);
    }

    void RotateTurret() {

        mainrot.Rotate(Vector3.up * turretRotSpeed * rsx * Time.deltaTime);

        clampedSubrot += turretRotSpeed * Time.deltaTime * -rsy;
        // maxRot is passed as the lower bound and minRot as the upper, so maxRot must hold the
        // smaller angle.
        clampedSubrot = Mathf.Clamp(clampedSubrot, maxRot, minRot);
        subrot.localEulerAngles = new Vector3(clampedSubrot, 0, 0);
    }

    void Update()
    {
        if (stunned)
            return;
        cannon.triggersDown = bumpR;
        mg.triggersDown = bumpL;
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
