using System.Linq;
using UnityEngine;
using Xunit;

// Scene `mission`: mission rules, the bomber and killField, tank, truck, turret, helicopter, battleship.
public class MissionTests : TestHost
{
    static d_Materiel Mat(string path) => Get(path).GetComponent<d_Materiel>();
    static c_Turret Turret => EngineLoop.All<c_Turret>().First(t => t.transform.parent.name == "Turret");

    static string Kill(params ControlledObj[] units)
    {
        foreach (var u in units) u.GetComponentInChildren<d_Materiel>().InstaKill();
        return Run("run 1");
    }

    static ControlledObj[] Targets => new ControlledObj[] { One<c_Tank>(), One<c_Truck>(), One<c_Battleship>() };

    // J16: shared faction, objective text for textTimer s, turret angles set, every destruct object gone -> complete.
    [Fact]
    public void MissionCompletesWhenEveryTargetIsDestroyed()
    {
        Load("mission");
        Assert.Equal(-45, Turret.clampedSubrot);
        Assert.Contains("GameManager/Canvas/Status: Sink the fleet, hold the outpost", Run("run 1"));
        var r = One<r_Mission>();
        Assert.All(r.gm.playerControllers, p => Assert.Equal("Anf Squad", p.faction));
        Assert.Equal((3, 1), (r.destructObjects.Count, r.protectObjects.Count));
        Run("run 150");
        Assert.False(r.gamestatusText.gameObject.activeSelf);
        Kill(Targets.Take(2).ToArray());
        Assert.False(r.aftermissionoptionsObject.activeSelf);
        Assert.Contains("GameManager/Canvas/Status: Mission Complete", Kill(One<c_Battleship>()));
        Assert.True(r.aftermissionoptionsObject.activeSelf);
    }

    // Failure is checked first: once the outpost is lost, destroying every target does not complete the mission.
    [Fact]
    public void LosingTheOutpostFailsEvenIfTargetsFallLater()
    {
        Load("mission", "run 1");
        Mat("Outpost").InstaKill();
        Assert.Contains("Status: Mission Failed", Run("run 1"));
        Assert.DoesNotContain("Mission Complete", Kill(Targets));
        Assert.Equal("Mission Failed", One<r_Mission>().gamestatusText.text);
    }

    // Mission rules move nobody on respawn: the player comes back where it died.
    [Fact]
    public void PlayerRespawnsWhereItDied()
    {
        Load("mission", "run 100\nkey K\ntap Alpha1\nup K");
        var co = P(1).co;
        var at = co.transform.position;
        Assert.True(co.dead);
        Run(Tap("A"));
        Assert.False(co.dead);
        Assert.InRange((co.transform.position - at).magnitude, 0, 0.05f);
    }

    // J36: dies only on landing (here on the battleship parked under it, which the ground holds), drops, respawns, hovers
    // over its move target, fires by bumpers.
    [Fact]
    public void HelicopterDiesOnLandingHoversFiresAndFalls()
    {
        Load("mission");
        var h = One<c_Heli>();
        var s = One<c_Battleship>();
        One<NanjouReika>().terget.position = s.transform.position + s.transform.forward * 25;
        Run("run 400");
        h.materiel.InstaKill();
        Run("run 5");
        Assert.True(h.gameObject.activeSelf && h.dying);
        for (int i = 0; i < 300 && h.gameObject.activeSelf; i++) Run("run 1");
        Assert.False(h.gameObject.activeSelf);
        Assert.InRange(h.transform.position.y, 2.9f, 3.1f);
        Assert.Equal(0, s.transform.position.y, 3);
        foreach (var n in new[] { "HeavyBlast(Clone)", "AmmoBoon(Clone)" })
            Assert.Contains(EngineLoop.Roots(), r => r.name == n && (r.transform.position - h.transform.position).magnitude < 3);
        Run("send Heli/Body c_Heli Respawn");
        Assert.True(h.gameObject.activeSelf && !h.dead);
        Assert.Equal(100, h.materiel.hull);

        One<NanjouReika>().terget.position = new Vector3(15, 0, 50);
        P(1).co.transform.position = new Vector3(18, 0, 75);
        Run("run 450");
        var p = h.transform.position;
        Assert.InRange(p.y, 6.5f, 8);
        Assert.InRange(new Vector2(p.x - 15, p.z - 50).magnitude, 0, 2);
        Assert.True(h.mgL.currAmmo < 20 || h.rkL.currAmmo < 20);
    }

    // J34: the aiManager drives the helicopter's mover and its c_FCS, which turns the guns at what its sight line hits; a
    // player's cable reaches it and it falls (J26, J36); the body's scripts leave the lists when it dies and come back once
    // when it respawns.
    [Fact]
    public void ManagerDrivesTheHelicopterAndItsFireControl()
    {
        Load("mission", "run 10");
        var m = aiManager.AImanager;
        var h = One<c_Heli>();
        var fcs = One<c_FCS>();
        Assert.Equal(new IAIAddable[] { One<aiB_MoveHeli>() }, m.helis);
        Assert.Equal(new IAIAddable[] { fcs }, m.FCSs);
        One<NanjouReika>().terget.position = new Vector3(15, 0, 50);
        var co = P(1).co;
        co.transform.position = new Vector3(15, 0, 44);
        co.transform.rotation = Quaternion.identity;
        co.rgbdy.velocity = Vector3.zero;
        Run(Tap("DPadDown") + "pad 1 RightStickY 1\nrun 28\npad 1 RightStickY 0\nrun 30");
        Vector3 t = fcs.fcsTarget.position;
        Assert.InRange(fcs.currTargetDist, 1, 100);
        Assert.Equal(fcs.currTargetDist, Vector3.Distance(t, fcs.aimLoc.position), 2);
        Assert.All(fcs.wep, g => Assert.InRange(Vector3.Angle(g.transform.forward, t - g.transform.position), 0, 0.1f));

        Assert.Contains("Cable:Retracting", Run(Tap("RightBumper") + "run 40"));
        Run("run 30");
        Assert.True(h.stunned && h.transform.position.y < 6);

        int all = m.allAIScripts.Count;
        h.materiel.InstaKill();
        Run("run 100");
        Assert.False(h.gameObject.activeSelf);
        Assert.Empty(m.FCSs);
        Assert.Equal(all - 2, m.allAIScripts.Count);
        Run("send Heli/Body c_Heli Respawn");
        Assert.Equal(new IAIAddable[] { fcs }, m.FCSs);
        Assert.Equal(all, m.allAIScripts.Count);
    }

    // J34: the truck's mover leaves the manager's list, comes back after a few frames and leaves again; whichever mover's
    // turn it was, the ship's mover is still driven.
    [Fact]
    public void MoverLeavingAndComingBackLeavesTheOthersDriven()
    {
        for (int n = 1; n <= 5; n++)
        {
            Load("mission", "run 10");
            var truck = Get("Truck").GetComponent<aiB_Move>();
            var ship = Get("Battleship").GetComponent<aiB_Move>();
            truck.enabled = false;
            Run("run " + n);
            truck.enabled = true;
            Run("run 5");
            truck.enabled = false;
            float before = ship.disttomovetarget;
            Assert.DoesNotContain("Exception", Run("run 10"));
            Assert.NotEqual(before, ship.disttomovetarget);
        }
    }

    // J37: the tank targets the nearest player, turns its turret and drives; truck and turret move, aim, fire, die, respawn
    // (in place: the mission moves nobody).
    [Fact]
    public void TankTruckAndTurretFightDieAndRespawn()
    {
        Load("mission");
        P(1).co.transform.position = new Vector3(-15, 0, 15);
        Run("run 250");
        var tank = EngineLoop.All<ai_Tank>().First();
        Assert.Equal(P(1).materiel, tank.targetedMateriel);
        Assert.NotEqual(0f, One<c_Tank>().mainrot.localEulerAngles.y);
        Assert.True((One<c_Tank>().transform.position - new Vector3(-15, 0, 0)).magnitude > 5);
        var truck = One<c_Truck>();
        Assert.True((truck.transform.position - new Vector3(20, 0, 10)).magnitude > 5);
        Assert.True(truck.rk1.internalmagcount < 10 || truck.rk1.currAmmo < 4);
        Assert.True(Turret.primaweps[0].internalmagcount < 10 || Turret.primaweps[0].currAmmo < 30);

        foreach (var (u, path) in new (ControlledObj, string)[] { (truck, "Truck/Body c_Truck"), (Turret, "Turret/Body c_Turret") })
        {
            var at = u.transform.position;
            Kill(u);
            Assert.False(u.gameObject.activeSelf);
            Assert.True(Has("HeavyBlast(Clone)") && Has("AmmoBoon(Clone)"));
            Run("send " + path + " Respawn");
            Assert.True(u.gameObject.activeSelf);
            Assert.Equal(at, u.transform.position);
            Assert.Equal(100, u.GetComponentInChildren<d_Materiel>().hull);
        }
    }

    // While its turret aims at player 1, the tank drives onto its move target.
    [Fact]
    public void TankClosesOnItsMoveTarget()
    {
        Load("mission");
        Run("run 200");
        Assert.Equal(P(1).materiel, EngineLoop.All<ai_Tank>().First().targetedMateriel);
        Assert.InRange(Vector3.Distance(One<c_Tank>().transform.position, Get("TankTarget").position), 0, 10);
        Run("run 200");
        Assert.InRange(Vector3.Distance(One<c_Tank>().transform.position, Get("TankTarget").position), 0, 2);
    }

    // The tank's cannon and MG hit player 1; once player 1 leaves its range it drops the target and lets go of both.
    [Fact]
    public void TankFiresAtPlayerInRangeAndLetsGoWhenOutOfRange()
    {
        Load("mission");
        P(1).materiel.invuln = true; // alive when the cannon's second round, 3 s on, hits
        Run("run 250");
        Assert.Contains(Log(), l => l.StartsWith("Tank> ") && l.Contains("rocket >Player1"));
        Assert.Contains(Log(), l => l.StartsWith("Tank> ") && l.Contains("bullet >Player1"));
        var t = One<c_Tank>();
        Assert.True(t.bumpL);
        P(1).co.transform.position = new Vector3(100, 0, -100);
        Run("run 1");
        Assert.Null(EngineLoop.All<ai_Tank>().First().targetedMateriel);
        Assert.False(t.bumpL || t.bumpR);
    }

    // J38: the radar aims every turret; losing the engine slows the ship and costs hull; death keeps exploding; NanjouReika steers.
    [Fact]
    public void BattleshipRadarEngineAndDeath()
    {
        Load("mission");
        var s = One<c_Battleship>();
        P(1).co.transform.position = s.transform.position + new Vector3(25, 0, 0);
        Run("run 60");
        Assert.All(s.aimers, a => Assert.Equal(P(1).materiel.transform, a.aimTarget));

        var w = One<NanjouReika>();
        w.terget.position = new Vector3(-100, 0, 0);
        Run("run 1");
        Assert.All(w.movers, m => Assert.Equal(w.terget.position, m.moveTarget.position));

        var p = s.transform.position;
        Run("run 50");
        float before = (s.transform.position - p).magnitude;
        Mat("Ship/Engine").InstaKill();
        p = s.transform.position;
        Run("run 50");
        Assert.True((s.transform.position - p).magnitude < before * 0.9f);
        Assert.Equal(100 - 6.666f, s.materiel.hull, 3);
        Assert.True(Mat("Ship/Engine").smokin.activeSelf && !Mat("Ship/Engine").gameObject.activeSelf);

        s.materiel.InstaKill();
        Run("run 200");
        Assert.True(s.isexploding && Has("HeavyBlast(Clone)"));
        Run("run 400");
        Assert.False(s.isexploding);
    }

    // J50: the bomber launches its cargo, flies off, hands the spawn spots to the players; the killField kills a player.
    [Fact]
    public void BomberDropsPlayersAndKillFieldKills()
    {
        Load("mission", "run 1");
        var b = One<moveBomber>();
        var spots = b.GetComponentInChildren<g_spawnManager>().spawnspots;
        Assert.Contains(P(1).co.rgbdy, b.cargo);
        var crate = b.cargo.First(r => r.name == "Crate");
        Assert.InRange(crate.velocity.z, 19, 20);
        Run("run 150");
        Assert.False(b.gameObject.activeSelf);
        Assert.Equal(P(1).co.transform, spots[0].parent);

        P(1).co.transform.position = One<killField>().transform.position;
        Assert.Contains("K:0/D:1", Run("run 2"));
        Assert.True(P(1).co.dead);
    }
}
