/*
 * Builds the prefabs the machines and the pool share, and the three machine prefabs made from
 * them. Kit fills the static kit dictionary and the paint schemes once; BuildMachines calls it
 * directly, and BuildPool reaches it through K. MBody lays out what every machine has and returns
 * its WeaponSelector. Striker, Bulwark and Howitzer add their weapons through MGun and the other
 * helpers, and MPaint then sets the weapon list and the colour schemes. Parts are painted boxes
 * (MPart), ragdoll limbs (MLimb) or sub-objects that take hits apart from their machine (MSub).
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MultiAudioListener;
using UnityEngine;

// Machines: the mech prefabs for p_playerController.machineWorks and the ProjectilePool with the rounds they fire.
// Striker: dash, saiga/groza stowage, blade, cable. Bulwark: shield, rocket pod, flash and mine launchers, autocannon.
// Howitzer: hover (slide, overdrive), mortars, machine gun. Layers: 8 units, 9 rounds and shells, 2 left out of every scan.
public static partial class Scenes
{
    /// <summary>
    /// ShotMask drops layers 2 and 9, so shots and scans pass through rounds and shells. GroundMask
    /// also drops layer 8, so ground checks ignore units.
    /// </summary>
    const int ShotMask = ~(1 << 2 | 1 << 9), GroundMask = ~(1 << 2 | 1 << 8 | 1 << 9);
    /// <summary>
    /// Slot order is base, trim, joint, armor. The slot argument of MPart and MLimb and the second
    /// index of paint follow this order.
    /// </summary>
    static readonly string[] Slots = { "Base", "Trim", "Joint", "Armor" };
    /// <summary>
    /// Static, so the kit lasts across scene builds until Kit decides to rebuild it.
    /// </summary>
    static Dictionary<string, GameObject> kit;
    /// <summary>
    /// Indexed as paint[scheme][slot], with three schemes of four materials each.
    /// </summary>
    static Material[][] paint;

    public static ControlledObj[] BuildMachines()
    {
        Kit();
        return new[] { Striker(), Bulwark(), Howitzer() };
    }

    public static ProjectilePool BuildPool()
    {
        var p = Add<ProjectilePool>(Obj("ProjectilePool"));
        foreach (var n in new[] { "Bullet", "Pellet", "Rocket", "Mortar", "FlashRound", "MineRound", "Shell" })
            p.projPools.Add(new ProjPool { proj = K(n) });
        return p;
    }

    static Vector3 Mv(float x, float y, float z) => new Vector3(x, y, z);

    // A prefab shared by the machines and the pool of the scene being built.
    static GameObject K(string n)
    {
        Kit();
        return kit[n];
    }

    /// <summary>
    /// Creates the prefab object under PrefabRoot and records it under its name, replacing any
    /// earlier entry with that name.
    /// </summary>
    static GameObject MFx(string n) => kit[n] = Obj(n, PrefabRoot());

    static void Kit()
    {
        // A live Shell stands for a built kit. If Shell is missing, or destroyed (a destroyed
        // Unity object tests false), the whole kit is rebuilt, paint included.
        if (kit != null && kit["Shell"]) return;
        kit = new Dictionary<string, GameObject>();
        // Material names join scheme and slot, such as "OliveBase" or "NavyArmor".
        paint = new[] { "Olive", "Rust", "Navy" }.Select(s => Slots.Select(k => new Material { name = s + k }).ToArray()).ToArray();
        Add<DestructTimer>(MFx("Impact")).destructTimer = 0.5f;
        // HeavyBlast, Fizzle and BlastVisual must exist before MExploding below, which reads all
        // three from kit.
        var heavy = MFx("HeavyBlast");
        var ex = Add<Explosion>(heavy);
        ex.AudioSource = Add<MultiAudioSource>(heavy);
        ex.Particles = Add<ParticleSystem>(heavy);
        Add<DestructTimer>(heavy).destructTimer = 3;
        MFx("Smoke");
        MFx("Fizzle");
        MFx("BlastVisual").SetActive(false);
        Add<Blinding>(MFx("Flash"));
        // Blast must exist before the Rocket and Mortar rounds, which look it up as their
        // explosion.
        MExploding(MFx("Blast"), 4);

        var mine = MFx("Mine");
        mine.layer = 8;
        Add<buckstop>(mine);
        var mm = Add<d_Materiel>(mine);
        mm.maxhull = 10;
        mm.rootObj = mine;
        Add<SphereCollider>(mine).radius = 0.3f;
        // The mine is both something that can be destroyed, with hull 10, and an explosion of
        // radius 5. Its Blinker trigger starts hidden.
        var e = MExploding(mine, 5);
        e.mine = true;
        e.trigger = Obj("Blinker", mine.transform);
        e.trigger.SetActive(false);

        // Each round's explsn name must already be in kit, which is why the effects and the mine
        // come first.
        MRound("Bullet", d_antiMateriel.projType.bullet, 120, "Impact");
        MRound("Pellet", d_antiMateriel.projType.pellet, 100, "Impact");
        var r = MRound("Rocket", d_antiMateriel.projType.rocket, 60, "Blast");
        r.inacc = true;
        r.inaccV = r.inaccH = 0.5f;
        r.particleSystem = Obj("Trail", r.transform);
        r = MRound("Mortar", d_antiMateriel.projType.cannon, 0.5f, "Blast");
        r.parabola = r.explode = r.inacc = true;
        r.inaccV = r.inaccH = 1;
        r.heightfactor = 0.3f;
        r.projdura = 6;
        r = MRound("FlashRound", d_antiMateriel.projType.bullet, 30, "Flash");
        r.fall = r.usePremaDet = true;
        r.premaDet = 0.5f;
        MRound("MineRound", d_antiMateriel.projType.bullet, 25, "Mine").fall = true;

        var shell = MFx("Shell");
        // Shells use layer 9, so ShotMask and GroundMask both ignore them.
        shell.layer = 9;
        Add<Rigidbody>(shell);
        Add<BoxCollider>(shell).size = Mv(0.05f, 0.05f, 0.1f);
        MBoon("AmmoBoon", p_Boon.BoonType.ammo, 2);
        MBoon("ArmorBoon", p_Boon.BoonType.armor, 25);
        // The boons come after the rounds but before any machine, which gives them as drops
        // through K.
        MBoon("FuelBoon", p_Boon.BoonType.fuel, 50);
    }

    static Exploding MExploding(GameObject go, float radius)
    {
        Add<d_antiMateriel>(go).type = d_antiMateriel.projType.explosion;
        // Every explosion shares the three effect prefabs from kit.
        var e = Add<Exploding>(go);
        e.radius = radius;
        e.heavyexplosion = kit["HeavyBlast"];
        e.blastVisual = kit["BlastVisual"];
        e.lightexplosion = kit["Fizzle"];
        return e;
    }

    static RaycastProjectile MRound(string n, d_antiMateriel.projType type, float speed, string explsn)
    {
        var go = MFx(n);
        go.layer = 9;
        var rb = Add<Rigidbody>(go);
        // A kinematic body without gravity. Each round sets projdura 3 here, and the mortar
        // overrides it to 6.
        rb.isKinematic = true;
        rb.useGravity = false;
        Add<d_antiMateriel>(go).type = type;
        var r = Add<RaycastProjectile>(go);
        r.projspeed = speed;
        r.projdura = 3;
        r.layermask = ShotMask;
        r.explsn = kit[explsn];
        var body = Obj("Body", go.transform);
        // The body is on layer 9 too, so shots and scans skip both the root and its trigger
        // capsule.
        body.layer = 9;
        body.transform.localScale = Vector3.one * 0.2f;
        (r.cc = Add<CapsuleCollider>(body)).isTrigger = true;
        return r;
    }

    static void MBoon(string n, p_Boon.BoonType type, int val)
    {
        var b = Add<p_Boon>(MFx(n));
        b.oftype = type;
        b.val = val;
        Add<SphereCollider>(b.gameObject).isTrigger = true;
        // Boons wear paint[0][3], the armor material of the first scheme.
        Add<MeshRenderer>(b.gameObject).sharedMaterial = paint[0][3];
    }

    // A painted box; slot picks base, trim, joint or armor of the first scheme.
    static GameObject MPart(string n, Transform parent, Vector3 pos, Vector3 size, int slot)
    {
        var go = Obj(n, parent, pos);
        go.transform.localScale = size;
        // Always the first scheme; MPaint adds the other schemes afterwards.
        Add<MeshRenderer>(go).sharedMaterial = paint[0][slot];
        return go;
    }

    // A part of the ragdoll: its collider and rigidbody wake when the machine dies.
    static Transform MLimb(string n, GameObject frame, Vector3 pos, Vector3 size, int slot)
    {
        var go = MPart(n, frame.transform, pos, size, slot);
        go.layer = 8;
        Add<BoxCollider>(go).enabled = false;
        Add<Rigidbody>(go).isKinematic = true;
        return go.transform;
    }

    // What every machine has; the caller fills the returned WeaponSelector's wep.
    static WeaponSelector MBody(string name, out c_Mech m)
    {
        var go = Obj(name, PrefabRoot());
        go.layer = 8;
        var t = go.transform;
        // The capsule is centred one unit up with height 2 and radius 0.5, so it spans y = 0 to 2.
        Add<Rigidbody>(go);
        var body = Add<CapsuleCollider>(go);
        body.center = Vector3.up;
        body.radius = 0.5f;
        body.height = 2;
        Add<buckstop>(go);
        Add<d_Materiel>(go).scoreable = true;
        m = Add<c_Mech>(go);

        var mv = Add<m_Mech>(Obj("Mover", t));
        mv.mask = GroundMask;
        mv.cc = Add<CapsuleCollider>(mv.gameObject);
        mv.cc.center = Mv(0, 0.4f, 0);
        mv.cc.radius = 0.5f;
        // The mover's own capsule starts disabled.
        mv.cc.enabled = false;
        // The step ray starts 0.5 up and 0.6 ahead, pitched 90 degrees so it points straight down.
        mv.point = Obj("StepRay", mv.transform, Mv(0, 0.5f, 0.6f)).transform;
        mv.point.localEulerAngles = Mv(90, 0, 0);
        mv.cube = MPart("Foot", mv.transform, Vector3.zero, Mv(0.6f, 0.05f, 0.8f), 2).transform;

        var frame = m.ragdollRoot = Obj("Frame", t);
        var legs = Add<LegAnimController>(Obj("Hips", t, Vector3.up));
        // The Animator sits on Frame, the ragdoll root, while LegAnimController sits on Hips and
        // refers to it.
        legs.leganimator = Add<Animator>(frame);
        legs.hips = legs.transform;
        legs.Body = MLimb("Torso", frame, Mv(0, 1.4f, 0), Mv(1, 0.8f, 0.8f), 0);
        MLimb("LegL", frame, Mv(-0.3f, 0.5f, 0), Mv(0.25f, 1, 0.25f), 2);
        MLimb("LegR", frame, Mv(0.3f, 0.5f, 0), Mv(0.25f, 1, 0.25f), 2);
        Add<DestroyOnRagdoll>(MPart("Antenna", frame.transform, Mv(0.3f, 2, -0.3f), Mv(0.05f, 0.6f, 0.05f), 1));
        Add<MultiAudioSource>(Obj("Engine", frame.transform));

        // Two armour plates, one in front of the torso and one behind, both using the armor slot.
        m.overhullplates = new[] { MPart("Overhull1", t, Mv(0, 1.4f, 0.45f), Mv(0.9f, 0.6f, 0.1f), 3),
            MPart("Overhull2", t, Mv(0, 1.4f, -0.45f), Mv(0.9f, 0.6f, 0.1f), 3) };
        m.directionalLight = Obj("Headlight", t, Mv(0, 1.6f, 0.5f));
        m.smoke = K("Smoke");
        m.deathsplosion = K("HeavyBlast");
        m.camMount = Obj("CamMount", t).transform;
        m.rotObjdrone = Obj("DroneRot", t, Mv(0, 1.6f, 0)).transform;
        // The drone view sits 5 units behind and 1 above its pivot, which is 1.6 up.
        m.droneloc = Obj("DroneLoc", m.rotObjdrone, Mv(0, 1, -5)).transform;
        m.rotObjcockpit = Obj("CockpitRot", t, Mv(0, 1.6f, 0.4f)).transform;
        m.cockpitloc = Obj("CockpitLoc", m.rotObjcockpit).transform;
        m.deadrotObj = Obj("DeadRot", t, Mv(0, 4, -8)).transform;
        // The drop point is 2.5 units behind the machine, holding the three boon prefabs from kit.
        Add<p_DropOnDeath>(Obj("Drop", t, Mv(0, 0.5f, -2.5f))).boons = new[] { K("AmmoBoon"), K("ArmorBoon"), K("FuelBoon") };

        var w = Add<WeaponSelector>(Obj("Weapons", t));
        Add<MultiAudioSource>(w.gameObject);
        w.layerMask = ShotMask;
        w.checkTarget = true;
        w.fcsTarget = Obj("FCSTarget", t).transform;
        w.subwep = new[] { MPart("Sensor", w.transform, Mv(0, 2, 0), Mv(0.2f, 0.2f, 0.4f), 1).transform };
        // The weapons object is listed in onDestruct.
        m.onDestruct = new[] { w.gameObject };
        return w;
    }

    static d_wep_Gun MGun(string n, Transform parent, Vector3 pos, string round, int mag, int mags, bool auto)
    {
        var g = Add<d_wep_Gun>(Obj(n, parent, pos));
        g.wepName = n;
        g.fullAuto = auto;
        // Full-auto guns loop their sound.
        Add<MultiAudioSource>(g.gameObject).Loop = auto;
        g.recoiler = MPart("Body", g.transform, Mv(0, 0, 0.3f), Mv(0.15f, 0.2f, 0.8f), 1).transform;
        g.Spawn = Obj("Muzzle", g.transform, Vector3.forward).transform;
        g.muzzleFlash = Obj("MuzzleFlash", g.Spawn);
        g.ejectPort = Obj("EjectPort", g.transform, Mv(0.1f, 0.1f, 0.3f)).transform;
        // The gun gets the round prefab's Rigidbody, so K(round) must already carry one, as every
        // MRound does.
        g.projectile = K(round).GetComponent<Rigidbody>();
        g.magsize = mag;
        g.magcount = mags;
        g.remagRate = 3;
        // Only semi-automatic guns get a rechambering rate.
        if (!auto) g.rechamberingRate = 0.4f;
        return g;
    }

    // A scheme of base, trim, joint and armor materials.
    static TriColorSchemas MScheme(string name, Transform parent, Material[] m)
    {
        var s = Add<TriColorSchemas>(Obj(name, parent));
        (s.basecolor, s.trimcolor, s.jointcolor, s.armorcolor) = (m[0], m[1], m[2], m[3]);
        return s;
    }

    static ControlledObj MPaint(c_Mech m, WeaponSelector w, params Weapon[] weps)
    {
        w.wep = weps;
        var cs = Add<ColorSchemes>(Obj("Paint", m.transform));
        cs.meshRoot = m.transform;
        // Builds one scheme per paint entry. altschemes holds all three, so the base scheme is
        // also alternative 0.
        var s = paint.Select((p, i) => MScheme("Scheme" + i, cs.transform, p)).ToArray();
        // meshRoot and basescheme are set before GetMeshRenderers runs.
        cs.basescheme = s[0];
        cs.GetMeshRenderers();
        cs.altschemes = s;
        return m;
    }

    static ControlledObj Striker()
    {
        var w = MBody("Striker", out c_Mech m);
        // The Saiga and Groza slots sit 0.8 to the right and left. The Saiga fires 6 pellets per
        // shot from a 6-round magazine.
        var saiga = MGun("Saiga", Obj("SaigaSlot", w.transform, Mv(0.8f, 1.3f, 0.3f)).transform, Vector3.zero, "Pellet", 6, 4, false);
        saiga.multishot = 6;
        saiga.inacc = 4;
        var groza = MGun("Groza", Obj("GrozaSlot", w.transform, Mv(-0.8f, 1.3f, 0.3f)).transform, Vector3.zero, "Bullet", 30, 4, true);
        // Both guns eject the same Shell prefab.
        saiga.Shell = groza.Shell = K("Shell").GetComponent<Rigidbody>();
        w.stowage = Obj("Stowage", w.transform, Mv(0, 1.5f, -0.6f)).transform;
        w.saiga = saiga.transform;
        w.groza = groza.transform;

        var b = Add<d_wep_Blade>(Obj("Blade", w.transform));
        b.wepName = "Blade";
        b.attachangle = Vector3.zero;
        b.shoulderRot = Obj("ShoulderR", w.transform, Mv(0.7f, 1.5f, 0)).transform;
        var arm = Obj("ArmR", b.shoulderRot, Mv(0, 0, 0.3f));
        b.anim = Add<Animator>(arm);
        Add<EventCaller>(arm);
        foreach (var (p, v, time, f) in new[] { ("Draw", true, 0f, "BladeReadying"), ("Draw", true, 0.2f, "AttachBlade"),
            ("Draw", true, 0.3f, "BladeWarm"), ("Draw", true, 0.5f, "BladeReadied"), ("Slash", true, 0.1f, "BladeHot"),
            ("Slash", false, 0f, "BladeWarm"), ("Draw", false, 0f, "BladeCold"), ("Draw", false, 0.2f, "DettachBlade") })
            b.anim.AddClipEvent(p, v, time, f);
        b.hand = Obj("HandR", arm.transform, Mv(0, 0, 0.4f)).transform;
        b.holster = Obj("Holster", w.transform, Mv(0.5f, 1, -0.5f)).transform;
        b.blade = Obj("BladeModel", b.holster).transform;
        b.cold = MPart("Cold", b.blade, Mv(0, 0, 1), Mv(0.1f, 0.1f, 2), 1);
        b.warm = MPart("Warm", b.blade, Mv(0, 0, 1), Mv(0.1f, 0.1f, 2), 3);
        b.hot = MPart("Hot", b.blade, Mv(0, 0, 1), Mv(0.3f, 0.3f, 2), 3);
        // Only the cold blade shows at first.
        b.warm.SetActive(false);
        b.hot.SetActive(false);
        // The hot blade has a trigger collider and knife-type damage that starts inactive.
        Add<BoxCollider>(b.hot).isTrigger = true;
        var am = Add<d_antiMateriel>(b.hot);
        am.type = d_antiMateriel.projType.knife;
        am.active = false;
        b.duelies = true;
        b.shoulLMidlink = Obj("ShoulderL", w.transform, Mv(-0.7f, 1.5f, 0)).transform;
        b.altHand = Obj("HandL", b.shoulLMidlink, Mv(0, 0, 0.5f)).transform;
        b.altHolster = Obj("AltHolster", w.transform, Mv(-0.5f, 1, -0.5f)).transform;
        b.altWep = MPart("Knife", b.altHand, Vector3.zero, Mv(0.05f, 0.05f, 0.5f), 1).transform;
        b.blademapobj = Obj("BladeIcon", w.transform);
        b.blademapobj.SetActive(false);

        var c = Add<d_wep_Cable>(Obj("Cable", w.transform, Mv(-0.8f, 1.2f, 0.5f)));
        c.wepName = "Cable";
        c.range = 10;
        c.shockradius = 1;
        c.layerMask = ShotMask;
        c.spawn = Obj("CableSpawn", c.transform).transform;
        c.cable = MPart("Line", c.spawn, Vector3.zero, Vector3.one, 2).transform;
        c.bauble = Obj("Bauble", c.spawn).transform;
        c.shockPosition = Obj("ShockPoint", c.bauble).transform;
        c.mainCable = Obj("MainCable", c.transform);
        c.retractCable = Obj("RetractCable", c.transform);
        c.shockObject = Obj("ShockFlash", c.transform);
        // Saiga comes first because the arena AI clones the first machine and casts its wep[0] to
        // d_wep_Gun.
        return MPaint(m, w, saiga, groza, b, c);
    }

    // A part that takes hits apart from its machine.
    static d_Materiel MSub(GameObject go)
    {
        go.layer = 8;
        Add<BoxCollider>(go);
        Add<buckstop>(go);
        var d = Add<d_Materiel>(go);
        // The sub-object is its own root, so it takes hits apart from the machine.
        d.subobj = true;
        d.rootObj = go;
        return d;
    }

    static GameObject MShield(string n, Transform parent, Vector3 pos, Vector3 size)
    {
        var go = MPart(n, parent, pos, size, 3);
        // Shields use the armor slot and take 150 bullets to kill.
        MSub(go).bulletstokill = 150;
        return go;
    }

    static ControlledObj Bulwark()
    {
        var w = MBody("Bulwark", out c_Mech m);
        m.shieldMount = Obj("ShieldMount", m.transform).transform;
        // The shield mount is turned 50 degrees to the left.
        m.shieldMount.localEulerAngles = Mv(0, -50, 0);
        MShield("Shield", m.shieldMount, Mv(-1.2f, 1.2f, 0), Mv(0.15f, 1.6f, 0.8f));
        m.legShield = MShield("LegShield", Obj("LegShieldMount", m.transform, Mv(0, 1.3f, 0.8f)).transform, Vector3.zero, Mv(0.8f, 0.4f, 0.1f)).transform;
        var pod = MGun("RocketPod", w.transform, Mv(0.8f, 1.6f, 0.3f), "Rocket", 6, 3, false);
        pod.sequentialbarrels = true;
        pod.muzzleFlash.transform.SetParent(pod.transform); // every child of its Spawn is a barrel
        // Three tubes at x = -0.15, 0 and 0.15 under the pod's muzzle.
        for (int i = 0; i < 3; i++) Obj("Tube" + i, pod.Spawn, Mv(0.15f * i - 0.15f, 0, 0));
        var cannon = MGun("Autocannon", w.transform, Mv(0.8f, 1.1f, 0.3f), "Bullet", 20, 3, true);
        cannon.Shell = K("Shell").GetComponent<Rigidbody>();
        // Weapon order: rocket pod, flashbang, mine layer, autocannon.
        return MPaint(m, w, pod, MGun("Flashbang", w.transform, Mv(-0.8f, 1.6f, 0.3f), "FlashRound", 2, 3, false),
            MGun("MineLayer", w.transform, Mv(-0.8f, 1.1f, 0.3f), "MineRound", 3, 2, false), cannon);
    }

    static ControlledObj Howitzer()
    {
        var w = MBody("Howitzer", out c_Mech m);
        // Passing true finds the mover and leg controller even when inactive.
        var mv = m.GetComponentInChildren<m_Mech>(true);
        mv.slide = mv.overdriver = true;
        m.GetComponentInChildren<LegAnimController>(true).slide = true;
        w.hasMortars = true;
        m.MortarMount = Obj("MortarMount", w.transform, Mv(0, 2, -0.2f)).transform;
        m.warning = Obj("Warning", m.transform);
        m.blastzone = Obj("BlastZone", m.warning.transform).transform;
        m.minrange = Obj("MinRange", m.transform, Mv(0, 0, 10)).transform;
        // MinRange sits 10 units ahead and MaxRange 60 units ahead.
        m.maxrange = Obj("MaxRange", m.transform, Mv(0, 0, 60)).transform;
        var mortar = MGun("Mortars", m.MortarMount, Vector3.zero, "Mortar", 4, 3, true);
        mortar.autoTrigger = mortar.shellLoader = true;
        // The mortar reloads its magazine at rate 1 instead of MGun's 3.
        mortar.remagRate = 1;
        var mg = MGun("MG", w.transform, Mv(0.8f, 1.3f, 0.3f), "Bullet", 40, 3, true);
        mg.inacc = 1.5f;
        return MPaint(m, w, mortar, mg);
    }
}
