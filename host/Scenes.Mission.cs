/*
 * Builds the mission scene: an aiManager set to run its AI parts from Update, a game manager whose
 * canvas gets the mission rules, a status label and a hidden Retry/Quit panel, a bomber with the
 * spawn manager and a crate, a trigger kill field, and an outpost. MissionObjectsArray then lists
 * the outpost to protect, one standalone turret, and the roots returned by Tank, Truck and
 * NavalGroup as targets. The G-prefixed helpers each attach one AI part or build a unit body with
 * yaw and pitch mounts, and the unit builders compose them.
 */
using System.Linq;
using UnityEngine;

// Scene `mission`: mission rules, a bomber dropping the players, a killField, an outpost to protect, and the
// "Navy" units to destroy: tank, truck, turret, and a NanjouReika group of a battleship and a helicopter whose guns a c_FCS
// turns. An aiManager drives their AI parts each Update; the tank's ai_Tank runs itself.
public static partial class Scenes
{
    static partial void BuildMission()
    {
        var ai = Add<aiManager>(Obj("AIManager"));
        ai.aiRunner = aiManager.AIRunner.updatefrommanager;
        // aiScript is left false, so any script aiManager files under aiScripts never has its
        // counter advanced and is never called in this mode.
        ai.detect = ai.aim = ai.move = ai.heli = ai.fcs = ai.shoot = true;
        var gm = BuildGameManager(300);
        var canvas = gm.GetComponentInChildren<Canvas>(true).transform;
        var r = Add<r_Mission>(Obj("Rules", gm.transform));
        r.missionObjective = "Sink the fleet, hold the outpost";
        r.useprotect = true;
        r.gamestatusText = ALabel("Status", canvas);
        var after = r.aftermissionoptionsObject = Obj("AfterMission", canvas);
        after.SetActive(false);
        AButton(after.transform, "Retry", gm.RestartScene);
        AButton(after.transform, "Quit", gm.BackToMain);

        var bomber = Add<moveBomber>(Obj("Bomber", gm.transform, new Vector3(0, 4, -50)));
        bomber.speed = 20;
        bomber.travelrange = 0;
        BuildSpawnManager(bomber.transform, 2, 2);
        // The crate is a root object with a gravity-driven Rigidbody, so it falls right away from
        // 4 units up, 4 units ahead of the bomber's start in z; drag 1 slows the fall.
        var crate = Obj("Crate", null, new Vector3(0, 4, -46));
        Add<BoxCollider>(crate);
        Add<Rigidbody>(crate).drag = 1;

        var kill = Obj("KillField", null, new Vector3(60, 0, -50));
        var kc = Add<BoxCollider>(kill);
        // The trigger box is centred on the object, so it spans x 55 to 65, y -2 to 2 and z -55 to
        // -45 in world space.
        kc.size = new Vector3(10, 4, 10);
        kc.isTrigger = true;
        Add<killField>(kill);

        var outpost = Obj("Outpost", null, new Vector3(-40, 0, -60));
        outpost.layer = 8;
        Add<BoxCollider>(outpost).size = new Vector3(4, 6, 4);
        Add<buckstop>(outpost);
        Add<d_Materiel>(outpost).rootObj = outpost;

        var mo = Add<MissionObjectsArray>(Obj("MissionObjects"));
        mo.protectObjects = new[] { outpost };
        mo.turrets = new[] { Turret(null, new Vector3(10, 0, 20)) };
        // Turret returns the body, whose parent is the AI root, so turning that root 180° about y
        // turns the whole standalone turret, with its aim and shooter, to face -z.
        mo.turrets[0].transform.parent.rotation = Quaternion.Euler(0, 180, 0);
        // NavalGroup returns the battleship's AI root, not the group, so the helicopter is not
        // among the listed targets.
        mo.destructObjects = new[] { Tank(), Truck(), NavalGroup() };
    }

    // An aiB_Aim, the unit's damage dealer, of the Navy.
    static aiB_Aim GAim(GameObject go)
    {
        var a = Add<aiB_Aim>(go);
        a.faction = "Navy";
        a.runself = true;
        return a;
    }

    // A detector on a unit's body; the battleship runs its own.
    static void GDetect(Transform body, bool runself = true)
    {
        var d = Add<aiB_Detect>(Obj("Detect", body));
        d.layerMask = ShotMask;
        d.runself = runself;
        d.scanrange = 60;
    }

    /// <summary>
    /// Gives go an aiB_Shoot that uses gun on button b (rb unless given), runs itself and uses
    /// ShotMask as its layer mask.
    /// </summary>
    static void GShoot(GameObject go, d_wep_Gun gun, aiB_Shoot.Button b = aiB_Shoot.Button.rb)
    {
        var s = Add<aiB_Shoot>(go);
        s.gun = gun;
        s.button = b;
        s.usewep = s.runself = true;
        s.layerMask = ShotMask;
    }

    // A unit's body on layer 8: collider, buckstop, materiel, drop, and a yawing mount with a pitching camMount.
    // Guns sit a unit above the camMount, which aims at a unit's feet, so they line up on its body.
    static T GBody<T>(string name, Transform parent, Vector3 size, bool rb = true) where T : ControlledObj
    {
        var go = Obj(name, parent);
        go.layer = 8;
        if (rb) Add<Rigidbody>(go);
        var c = Add<BoxCollider>(go);
        c.size = size;
        // Raising the centre by half the height puts the box's bottom at the body's origin: for
        // size (3, 1.5, 5) the centre is y 0.75 and the box spans y 0 to 1.5.
        c.center = Vector3.up * size.y / 2;
        Add<buckstop>(go);
        Add<d_Materiel>(go).scoreable = true;
        Add<p_DropOnDeath>(Obj("Drop", go.transform, Vector3.up)).boons = new[] { K("AmmoBoon"), K("ArmorBoon"), K("FuelBoon") };
        var co = Add<T>(go);
        // Yaw sits half a unit above the box top (y 2 for a 1.5-high body) and Pitch is its child
        // at the same spot; camMount is Pitch, and callers read Yaw back as camMount.parent.
        co.camMount = Obj("Pitch", Obj("Yaw", go.transform, Vector3.up * (size.y + 0.5f)).transform).transform;
        return co;
    }

    // Six bumpers (front-left, front-right, back-left, back-right, left, right) for an aiB_Move; layer 2 keeps them out of scans.
    static Transform GBumpers(Transform body, float w, float l)
    {
        var t = Obj("CheckDirs", body, Vector3.up * 2).transform;
        // For the truck's w 2 and l 3.5 this gives bumpers at x ±2 with z 3.5, -3.5 and 0, all two
        // units above the body's origin.
        foreach (var (x, z) in new[] { (-w, l), (w, l), (-w, -l), (w, -l), (-w, 0f), (w, 0f) })
        {
            var b = Obj("Bumper", t, new Vector3(x, 0, z));
            b.layer = 2;
            var c = Add<SphereCollider>(b);
            c.isTrigger = true;
            c.radius = 0.5f;
            Add<ai_bumbercheck>(b);
        }
        return t;
    }

    static GameObject Tank()
    {
        var ai = Add<ai_Tank>(Obj("Tank", null, new Vector3(-15, 0, 0)));
        ai.faction = "Navy";
        ai.shouldmove = ai.shouldattack = ai.usecannon = ai.usemg = true;
        ai.moveTarget = Obj("TankTarget", null, new Vector3(-5, 0, -15)).transform;
        var t = GBody<c_Tank>("Body", ai.transform, new Vector3(3, 1.5f, 5));
        // mainrot is the Yaw mount and subrot the Pitch mount, so guns parented to subrot follow
        // both yaw and pitch.
        t.mainrot = t.camMount.parent;
        t.subrot = t.camMount;
        t.inheritturret = false;
        (t.minRot, t.maxRot) = (10, -30);
        t.explosion = K("Blast");
        // Both guns ride the pitch mount; the tank gets no aiB_Shoot, aiB_Detect or aiB_Move, and
        // ai_Tank is handed the body, pitch mount and controller below instead.
        MGun("Cannon", t.subrot, new Vector3(0, 1, 2), "Rocket", 1, 20, false);
        MGun("MG", t.subrot, new Vector3(0.3f, 1, 2), "Bullet", 50, 5, true);
        ai.baseObject = t.transform;
        ai.rotationObject = t.subrot;
        ai.tc = t;
        return ai.gameObject;
    }

    static GameObject Truck()
    {
        var ai = GAim(Obj("Truck", null, new Vector3(20, 0, 10)));
        var t = GBody<c_Truck>("Body", ai.transform, new Vector3(2.5f, 2, 5));
        GDetect(t.transform);
        t.mainrot = t.camMount.parent;
        t.subrot = t.camMount;
        t.turretRotSpeed = 60;
        (t.minRot, t.maxRot) = (10, -40);
        t.explosion = K("Blast");
        // Only Rockets1 is handed to the aiB_Shoot; Rockets2 is mounted beside it on the same
        // pitch mount.
        GShoot(ai.gameObject, MGun("Rockets1", t.subrot, new Vector3(-0.3f, 1, 1), "Rocket", 4, 10, false));
        MGun("Rockets2", t.subrot, new Vector3(0.3f, 1, 1), "Rocket", 4, 10, false);
        var mv = Add<aiB_Move>(ai.gameObject);
        mv.runself = true;
        // The target is local to the AI root at (20, 0, 10), which puts it at world (10, 0, -10).
        mv.moveTarget = Obj("MoveTarget", ai.transform, new Vector3(-10, 0, -20)).transform;
        mv.checkdirs = GBumpers(t.transform, 2, 3.5f);
        return ai.gameObject;
    }

    // A turret: under parent (a battleship) its aim and shooter sit on the turret itself, else on an AI root.
    static c_Turret Turret(Transform parent, Vector3 pos)
    {
        // With a parent no AI root is made and ai stays null; each later use of ai sits behind the
        // same parent test.
        var ai = parent ? null : GAim(Obj("Turret", null, pos));
        var t = GBody<c_Turret>(parent ? "Turret" : "Body", parent ? parent : ai.transform, Vector3.one * 2, !parent);
        t.transform.localPosition = parent ? pos : Vector3.zero;
        if (!parent) GDetect(t.transform);
        t.mainrot = t.camMount.parent;
        t.subrot = t.camMount;
        t.explosion = K("Blast");
        // This writes slot 0 of primaweps, so the c_Turret must already hold an array with at
        // least one slot or the assignment throws.
        t.primaweps[0] = MGun("Gun", t.subrot, new Vector3(0, 1, 1.5f), "Bullet", 30, 10, true);
        // On a ship there is no AI root, so a new aiB_Aim and the aiB_Shoot go onto the turret
        // body's own object.
        GShoot(parent ? GAim(t.gameObject).gameObject : ai.gameObject, t.primaweps[0]);
        return t;
    }

    static GameObject NavalGroup()
    {
        var group = Add<NanjouReika>(Obj("NavalGroup"));
        group.terget = Obj("Waypoint", null, new Vector3(-60, 0, 80)).transform;

        var ai = GAim(Obj("Battleship", group.transform, new Vector3(40, 0, 80)));
        // The ship is built by hand rather than with GBody: layer, Rigidbody and buckstop go on
        // the Ship object, while the collider and scoreable materiel go on a Hull child.
        var s = Add<c_Battleship>(Obj("Ship", ai.transform));
        GDetect(s.transform, false);
        s.gameObject.layer = 8;
        s.baseRotSpeed = 10;
        Add<Rigidbody>(s.gameObject);
        Add<buckstop>(s.gameObject);
        var hull = Obj("Hull", s.transform);
        hull.layer = 8;
        var hc = Add<BoxCollider>(hull);
        // The 6×3×20 hull raised by 1.5 spans y 0 to 3, so its top is at the height of the two
        // turrets below, and its ends are at z ±10.
        hc.size = new Vector3(6, 3, 20);
        hc.center = Vector3.up * 1.5f;
        Add<d_Materiel>(hull).scoreable = true;
        var em = MSub(Obj("Engine", s.transform, new Vector3(0, 3.5f, -8)));
        em.subObjectType = d_Materiel.SubObjectType.engine;
        em.smokin = Obj("EngineSmoke", s.transform, new Vector3(0, 4, -8));
        s.mainrot = Obj("MainGun", s.transform, new Vector3(0, 3.5f, 4)).transform;
        s.subrot = s.camMount = Obj("Barrel", s.mainrot).transform;
        s.turretRotSpeed = 30;
        (s.minRot, s.maxRot) = (10, -30);
        s.explosion = K("HeavyBlast");
        Turret(s.transform, new Vector3(0, 3, 7));
        Turret(s.transform, new Vector3(0, 3, -4));
        var mv = Add<aiB_Move>(ai.gameObject);
        mv.runself = true;
        mv.moveTarget = Obj("MoveTarget", ai.transform).transform;
        // Bumpers at x ±4 and z ±11 sit one unit outside the hull's sides (±3) and ends (±10).
        mv.checkdirs = GBumpers(s.transform, 4, 11);

        var h = GAim(Obj("Heli", group.transform, new Vector3(15, 10, 50)));
        var c = GBody<c_Heli>("Body", h.transform, new Vector3(2, 2, 6));
        c.GetComponent<Rigidbody>().useGravity = false;
        GDetect(c.transform);
        c.subrot = c.camMount;
        c.explosion = K("Blast");
        Add<Rotator>(Obj("Rotor", c.transform, Vector3.up * 2.5f)).rotation = new Vector3(0, 720, 0);
        // Four guns spaced along x on the pitch mount, each built with 20 and 10; the last
        // argument is true only for the two bullet guns.
        var guns = new[] { ("MGL", -0.2f, "Bullet"), ("MGR", 0.2f, "Bullet"), ("RocketL", -0.4f, "Rocket"), ("RocketR", 0.4f, "Rocket") }
            .Select(g => MGun(g.Item1, c.subrot, new Vector3(g.Item2, 1, 3), g.Item3, 20, 10, g.Item3 == "Bullet")).ToArray();
        var fcs = Add<c_FCS>(Obj("FCS", c.subrot, Vector3.up));
        fcs.aimLoc = fcs.transform;
        fcs.fcsTarget = Obj("FCSTarget", fcs.transform).transform;
        fcs.layerMask = ShotMask;
        fcs.wepslookat = true;
        // Two shooters on one object: MGL on lb and RocketL on the default rb; MGR and RocketR get
        // no shooter.
        GShoot(h.gameObject, guns[0], aiB_Shoot.Button.lb);
        GShoot(h.gameObject, guns[2]);
        var hm = Add<aiB_MoveHeli>(h.gameObject);
        hm.runself = true;
        hm.hoverheight = 8;
        hm.moveTarget = Obj("MoveTarget", h.transform).transform;
        hm.checkdirs = GBumpers(c.transform, 1, 3);
        return ai.gameObject;
    }
}
