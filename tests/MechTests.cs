/*
 * Drives the arena scene through scripted pad, key and frame input and checks how mechs move,
 * fight, take damage and change machines. Each test starts with Arena, which loads the scene,
 * disables the AI shooters unless asked, moves player 1 to the chosen machine and places player 2.
 * The helpers then read state back through that player's mech. Tests search the text returned by
 * Run for HUD readouts such as "Saiga:6/4". A frame counts as 20 ms, as the two-second dash
 * cooldown spanning about 100 frames shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J17-J27, J29, J30 in scene `arena`: player 1 on pad 1, player 2 standing in front of it as the target.
public class MechTests : TestHost
{
    /// <summary>
    /// The cast throws if the player controls something other than a mech, so these helpers suit
    /// only arena tests.
    /// </summary>
    static c_Mech M(int n) => (c_Mech)P(n).co;
    static float Hull(int n) => M(n).GetComponent<d_Materiel>().hull;
    static WeaponSelector W(int n) => M(n).GetComponentInChildren<WeaponSelector>(true);
    static m_Mech Mover(int n) => M(n).GetComponentInChildren<m_Mech>();
    /// <summary>
    /// Splits a wait into n run commands: Runs(3, 5) gives three lines of "run 5", fifteen frames
    /// in all.
    /// </summary>
    static string Runs(int n, int frames) => string.Concat(Enumerable.Repeat($"run {frames}\n", n));
    /// <summary>
    /// Holding the left stick makes DPadRight step player 1 to the next machine. Releasing it and
    /// running three frames lets the change settle. From the Striker, Switch(2) reaches the same
    /// machine as Arena(2).
    /// </summary>
    static string Switch(int steps) => "pad 1 LeftStick\n" + string.Concat(Enumerable.Repeat(Tap("DPadRight"), steps)) + "pad 1 LeftStick up\nrun 3";
    /// <summary>
    /// Counts only the active rounds of the pool whose prefab has that name; First throws if no
    /// pool matches.
    /// </summary>
    static int Live(string round) => ProjectilePool.pool.projPools.First(p => p.proj.name == round).activeProjs.Count(g => g.activeInHierarchy);

    // Two players, player 1 on machine `machine` (0 Striker, 1 Bulwark, 2 Howitzer), player 2 d metres ahead of it facing it;
    // the arena's AI is switched off unless asked for.
    static string Arena(int machine = 0, float d = 8, bool ai = false)
    {
        // The setup output leads the returned text, so callers can search what was logged while
        // the scene came up.
        string o = Load("arena", "key P\ntap Alpha2\nup P\nrun 2");
        foreach (var s in EngineLoop.All<aiB_Shoot>()) s.transform.root.gameObject.SetActive(ai);
        if (machine > 0) o += Run(Switch(machine));
        // Player 2 is placed only after the switch replaces the mech. A negative d, as in Arena(0,
        // -30), puts it 30 m behind so player 1 can drive forward away from it.
        InFront(2, d);
        return o + Run("run 2");
    }

    [Fact]
    public void J17_DriveTurnsClimbsAndAnimatesLegs()
    {
        Arena(0, -30);
        Vector3 start = M(1).transform.position;
        float yaw = M(1).transform.eulerAngles.y;
        // Fifty frames of full stick make one second. The readout reaches its top speed of 10
        // while acceleration holds the distance covered between 8 and 9 m.
        Assert.Contains("10mps/10", Run("pad 1 LeftStickY 1\nrun 50"));
        Assert.InRange(Vector3.Distance(start, M(1).transform.position), 8, 9);
        Assert.Equal(1, M(1).GetComponentInChildren<LegAnimController>().leganimator.GetFloat("zFloat"), 1);
        Run("pad 1 RightStickX 1\nrun 10\npad 1 RightStickX 0");
        // Adding 360 before the modulo keeps the turn positive across the wrap: a yaw going from
        // 350 to 11.6 gives (11.6 - 350 + 360) % 360 = 21.6, or 108 degrees a second.
        Assert.Equal(21.6, (M(1).transform.eulerAngles.y - yaw + 360) % 360, 1);

        var ramp = new GameObject("Ramp").AddComponent<BoxCollider>();
        ramp.size = new Vector3(10, 1, 10);
        // The box's centre sits 5 m ahead and half a metre down, so its top starts near the
        // ground. A -20 degree pitch in the mech's frame makes it rise ahead as a 20 degree climb.
        ramp.transform.position = M(1).transform.position + M(1).transform.forward * 5 + Vector3.down * 0.5f;
        ramp.transform.rotation = M(1).transform.rotation * Quaternion.Euler(-20, 0, 0);
        Assert.Contains("6mps/10", Run("run 40"));
        Assert.Equal(20, Mover(1).slopeangle, 1);
        Assert.True(M(1).transform.position.y > 0.5f);
        Run("pad 1 LeftStickY 0");
    }

    // Ground too steep to climb stops a mech pushing into it from a standstill; it is not driven backward.
    [Fact]
    public void J17_TooSteepGroundStopsWithoutPushingBack()
    {
        Arena(0, -30);
        Transform m = M(1).transform;
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(10, 0.1f, 10);
        wall.transform.position = m.position + m.forward * 0.83f + Vector3.up * 0.5f;
        wall.transform.rotation = m.rotation * Quaternion.Euler(-60, 0, 0);
        Run("pad 1 LeftStickY 1\nrun 2");
        // Only the forward component is checked, to three decimals, so both driving on and being
        // pushed back fail.
        Assert.Equal(0, Vector3.Dot(M(1).GetComponent<Rigidbody>().velocity, m.forward), 3);
    }

    // J33 on mouse and keyboard: the wheel zooms within the trigger's range, so scrolling back zooms out at once.
    [Fact]
    public void WheelZoomStaysWithinTriggerRange()
    {
        Arena();
        Run("send Player p_playerController SetController 5\naxis Mouse ScrollWheel 0.5\nrun 5\naxis Mouse ScrollWheel -0.5\nrun 1\naxis Mouse ScrollWheel 0\nrun 1");
        // Five frames of +0.5 would sum to 2.5 if unbounded. The value is held at 1, so a single
        // frame of -0.5 brings it straight to 0.5.
        Assert.Equal(0.5f, P(1).co.lt);
        Assert.Equal(37.5f, P(1).GetComponentInChildren<Camera>().fieldOfView, 3);
    }

    [Fact]
    public void J17_FuelDrainsOneMoreAtFullStickAndEmptyStops()
    {
        Arena(0, -30);
        Run("key F\ntap R\nup F\npad 1 LeftStickY 1\nrun 50");
        Assert.Equal(98, M(1).fuel, 1);
        // Leaving 0.1 fuel empties the tank within a few frames. After that the speed readout must
        // show 0 with the stick still full.
        M(1).fuel = 0.1f;
        Assert.Contains("0mps/10", Run("run 5\nrun 150\npad 1 LeftStickY 0"));
        Assert.Equal("Fuel:0", P(1).UIandCam.fuelText.text);
    }

    [Fact]
    public void J18_DashImpulseToggleAndCountdownOverdriveOnHover()
    {
        Arena(0, -30);
        Run(Tap("A") + "run 1");
        Assert.True(M(1).GetComponent<Rigidbody>().velocity.magnitude > 10); // the first tick keeps the whole impulse
        Run("run 19");
        Assert.True(Mover(1).isDashing);
        Assert.True(M(1).GetComponentInChildren<LegAnimController>().leganimator.GetBool("boostEngagedBool"));
        Assert.True(M(1).GetComponent<Rigidbody>().velocity.magnitude > 10);
        Assert.False(P(1).UIandCam.dashtoggle.isOn);
        // The counter shows whole seconds left of the two-second cooldown: 2 with 1.6 s left at
        // frame 20, 1 with 0.6 s left at frame 70. By frame 110 the toggle is back on.
        Assert.Equal("2", P(1).UIandCam.dashcount.text);
        Run("run 50");
        Assert.Equal("1", P(1).UIandCam.dashcount.text);
        Run("run 40");
        Assert.True(P(1).UIandCam.dashtoggle.isOn);

        // On the machine two steps on, holding A raises the top speed to 20 instead of dashing,
        // and releasing it restores 10.
        Run(Switch(2) + "\npad 1 A\nrun 2");
        Assert.False(Mover(1).isDashing);
        Assert.Equal(20, Mover(1).topSpeedH);
        Run("pad 1 A up\nrun 2");
        Assert.Equal(10, Mover(1).topSpeedH);
    }

    [Fact]
    public void DashCoolsDownTwoSecondsFromItsStart()
    {
        Arena(0, -30);
        // Sixty frames (1.2 s) outlast the dash but not the cooldown, which runs from the dash's
        // start. Forty more frames make two seconds, and the third tap dashes.
        Run(Tap("A") + "run 60");
        Assert.False(Mover(1).isDashing);
        Run(Tap("A"));
        Assert.False(Mover(1).isDashing);
        Assert.False(Mover(1).dashavailable);
        Run("run 40\n" + Tap("A") + "run 1");
        Assert.True(Mover(1).isDashing);
    }

    [Fact]
    public void J19_ShieldSwingsOutQuartersSpeedAndBlocksWeaponFour()
    {
        Arena(1, -30);
        Run(Tap("DPadDown"));
        Assert.Equal(3, W(1).wepNum);
        // A swings the shield out over 160 frames. The selection is forced to index 1, speed drops
        // to a quarter (10 to 2.5) and the turn rate to 30.
        Run(Tap("A") + "run 160");
        Assert.Equal(1, W(1).wepNum);
        Assert.Equal(90, M(1).shieldMount.localEulerAngles.y, 0);
        Assert.Equal(2.5f, Mover(1).topSpeedH);
        Assert.Equal(30, Mover(1).turnRate);
        Run(Tap("DPadDown"));
        Assert.Equal(1, W(1).wepNum);
        // Stepping up from weapon 3 passes over the blocked fourth.
        Assert.Contains("RocketPod:", Run(Tap("DPadLeft") + Tap("Y")));
        Assert.Equal(0, W(1).wepNum);
        Run(Tap("A") + "run 160");
        Assert.Equal(10, Mover(1).topSpeedH);
        Assert.Equal(310, M(1).shieldMount.localEulerAngles.y, 0);
    }

    [Fact]
    public void J20_WeaponSwitchStowageAndMortarWarning()
    {
        Arena();
        Transform saiga = W(1).saiga;
        Assert.Equal("Saiga:6/4", P(1).UIandCam.weptext.text);
        Assert.Equal("Stowage", W(1).groza.parent.name);
        Assert.Contains("Groza:30/4", Run(Tap("Y")));
        Assert.Equal("Stowage", saiga.parent.name);
        Run(Tap("DPadUp"));
        Assert.Equal("SaigaSlot", saiga.parent.name);
        Assert.Contains("Blade:", Run(Tap("DPadLeft")));
        Assert.Contains("Cable:", Run(Tap("DPadDown") + "run 2"));
        Assert.Contains("Groza:30/4", Run(Tap("DPadRight")));

        Run(Switch(2));
        Assert.True(M(1).warning.activeSelf);
        // Five frames of full trigger raise the mortar to 90 degrees and put the warning marker on
        // the max-range point, within 1 cm.
        Run("pad 1 RightTrigger 1\nrun 5");
        Assert.Equal(90, M(1).mortarangle);
        Assert.True(Vector3.Distance(M(1).maxrange.position, M(1).warning.transform.position) < 0.01f);
        Run("pad 1 RightTrigger 0\n" + Tap("Y"));
        Assert.Equal("MG:40/3", P(1).UIandCam.weptext.text);
        Assert.False(M(1).warning.activeSelf);
    }

    [Fact]
    public void J21_GunsFireReloadEjectAndRecoil()
    {
        Arena();
        var saiga = W(1).saiga.GetComponent<d_wep_Gun>();
        Quaternion kick = saiga.recoiler.localRotation;
        // The trigger is held for one frame only, so each count below comes from a single pull.
        string o = Run("pad 1 RightBumper\nrun 1");
        Assert.Equal(6, Live("Pellet"));
        // One pellet leaves the muzzle, the others a wide barrel's offset around it.
        Assert.Equal(5, EngineLoop.All<RaycastProjectile>().Count(r => r.gameObject.activeInHierarchy && Mathf.Abs(Vector3.Distance(r.startpos, saiga.Spawn.position) - saiga.widebarrel) < 0.01f));
        Assert.Equal(1, Live("Shell"));
        Assert.NotEqual(kick, saiga.recoiler.localRotation);
        // With the bumper still held for 30 more frames only one round leaves, so the next shot
        // needs a release and a fresh press.
        o += Run("run 30");
        Assert.Contains("Saiga:5/4", o);
        Assert.DoesNotContain("Saiga:4/4", o);
        Assert.Contains("Saiga:4/4", Run("pad 1 RightBumper up\nrun 1\npad 1 RightBumper\nrun 2\npad 1 RightBumper up"));
        Assert.False(P(1).UIandCam.chambered.isOn);

        o = Run(Tap("Y") + "pad 1 RightBumper\nrun 30\npad 1 RightBumper up\nrun 1");
        Assert.Contains("Groza:24/4", o);
        // Reloading is watched in 22 steps of 5 frames, 110 in all, which must not finish it. Nine
        // more steps complete it with one magazine fewer.
        o = Run(Tap("X") + Runs(22, 5));
        Assert.Contains("Groza-Reloading:3(4>3)", o);
        Assert.Contains("Groza-Reloading:2(4>3)", o);
        Assert.DoesNotContain("Groza:30/3", o);
        Assert.Contains("Groza:30/3", Run(Runs(9, 5)));
        Run("run 500");
        Assert.Equal(0, Live("Shell"));

        // One machine on, the selected weapon is the rocket pod. Its first round leaves the left
        // tube, and the second shot moves to tube 2.
        Run(Switch(1));
        var pod = (d_wep_Gun)W(1).selectedWep;
        Vector3 mid = pod.Spawn.position;
        Run(Tap("RightBumper"));
        Assert.Equal(0.15f, Vector3.Distance(mid, One<RaycastProjectile>().startpos), 2); // from the left tube
        o = Run("run 25\n" + Tap("RightBumper") + "run 1");
        Assert.Equal(2, pod.currbarrel);
        Assert.Contains("RocketPod:4/3", o);

        Run(Switch(1));
        // The mortar fires its loaded round and refills from a magazine within 50 more frames,
        // going from 0/3 to 1/2.
        o = Run(Tap("RightBumper") + "run 30");
        Assert.Contains("Mortars:0/3", o);
        Assert.Contains("Mortars:1/2", Run("run 50"));
    }

    [Fact]
    public void J22_RoundsFlyHitAndReturnToPool()
    {
        Arena(0, 12);
        // One Groza round at 12 m costs 2 hull and returns to its pool, leaving none active and
        // ten dormant.
        string o = Run(Tap("Y") + Tap("RightBumper") + "run 10");
        Assert.Contains("Hull:98/100", o);
        Assert.Equal(0, Live("Bullet"));
        Assert.Equal(10, ProjectilePool.pool.projPools.First(p => p.proj.name == "Bullet").dormantProjs.Count);

        Arena(2, -30);
        Run(Tap("RightBumper"));
        var shells = EngineLoop.All<RaycastProjectile>().Where(r => r.parabola && r.gameObject.activeInHierarchy).ToList();
        Vector3 zone = M(1).blastzone.position;
        Assert.NotEmpty(shells);
        // Each shell aims within 1.5 m of the blast zone, and its arc peaks at 0.3 of its run, so
        // a 40 m shot peaks 12 m up.
        Assert.All(shells, s => Assert.InRange(Vector3.Distance(s.targetpos, zone), 0, 1.5f));
        Assert.All(shells, s => Assert.Equal(Vector3.Distance(s.startpos, s.targetpos) * 0.3f, s.height, 2));
        M(2).transform.position = zone;
        o = Run("run 150");
        Assert.InRange(Vector3.Distance(One<Explosion>().transform.position, zone), 0, 3);
        Assert.Equal(0, Live("Mortar"));
        // Its blast kills player 2 and credits the shooter.
        Assert.Contains("Player/UI/HUD/Score: K:1/D:0", o);
        Assert.Contains(Log(), l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^Player1> \d+d-\d+explosion\(kill\) >Player2$"));
    }

    [Fact]
    public void J23_ExplosionsAndMines()
    {
        // On the machine one step on, player 2 starts 40 m away, so the laid mine stays
        // untriggered.
        Arena(1, 40);
        Run(Tap("DPadLeft") + Tap("RightBumper") + "run 60");
        var mine = One<Exploding>();
        Assert.True(mine.mine);
        Assert.False(mine.triggered);
        // Sped up, so that frames hold several physics steps: it deals its damage once.
        Run("key T\n" + string.Concat(Enumerable.Repeat("tap Equals\n", 40)) + "up T");
        // Two metres beside the mine, player 2 sets it off. The 33 damage, taken once, leaves 67
        // hull.
        M(2).transform.position = mine.transform.position + Vector3.right * 2;
        Run("run 10");
        Assert.True(mine.triggered);
        Assert.Contains("Hull:67/100", Run("run 20\nkey T\ntap R\nup T"));
        // Unity's boolean test on a destroyed object yields false, so !mine passes only once the
        // mine is gone.
        Assert.True(!mine);

        // Moved 30 m aside, player 2 is out of reach. One self-destructing mine sets off the
        // other, and the hull stays at 67.
        M(2).transform.position += M(2).transform.right * 30;
        Run(Tap("RightBumper") + "run 30\n" + Tap("RightBumper") + "run 60");
        var mines = EngineLoop.All<Exploding>().Where(e => e.gameObject.activeInHierarchy).ToList();
        Assert.Equal(2, mines.Count);
        mines[0].SelfDestruct();
        Run("run 60");
        Assert.True(mines[1].triggered);
        Run("run 60");
        Assert.All(mines, m => Assert.True(!m));
        Assert.Equal(67, Hull(2), 0);
    }

    [Fact]
    public void J24_FlashBlindsPlayersAndAi()
    {
        Arena(1, 10, true);
        var ai = One<aiB_Shoot>();
        ai.transform.root.position = M(2).transform.position + M(2).transform.right * 4;
        Run(Tap("DPadRight") + Tap("RightBumper") + "run 30");
        Assert.True(P(2).UIandCam.blinded);
        Assert.Equal(Color.white, P(2).UIandCam.blindScreen.color);
        Assert.True(ai.blinded);
        Assert.False(ai.aimer.enabled);
        // After 150 frames (three seconds), both the blindness flag and the white screen have
        // cleared.
        Run("run 150");
        Assert.False(P(2).UIandCam.blinded);
        Assert.Equal(Color.clear, P(2).UIandCam.blindScreen.color);
    }

    [Fact]
    public void J25_BladeDrawsSlashesAndCuts()
    {
        Arena(0, 2);
        var blade = W(1).GetComponentInChildren<d_wep_Blade>();
        string o = Run(Tap("DPadLeft") + Runs(8, 5));
        Assert.Contains("Blade:Readying", o);
        Assert.Contains("Blade:Active", o);
        Assert.Contains("Blade:Readied", o);
        Assert.Equal("HandR", blade.blade.parent.name);
        o = Run("pad 1 RightBumper\nrun 50");
        Assert.Contains("Blade:Engaged", o);
        // One engaged cut takes a third of 100 hull scaled by 0.88, about 29.3, leaving 70.7.
        Assert.Equal(100 - 100 / 3f * 0.88f, Hull(2), 1);
        Assert.Contains("Blade:Active", Run("pad 1 RightBumper up\nrun 2"));
        Run(Tap("DPadUp") + "run 20");
        Assert.Equal("Blade:Inactive", blade.wepState);
        Assert.Equal("Holster", blade.blade.parent.name);
    }

    [Fact]
    public void J26_CableShocksAndReloads()
    {
        Arena(0, 5);
        string o = Run(Tap("DPadDown") + Tap("RightBumper") + Runs(8, 5));
        Assert.Contains("Cable:Deployed", o);
        Assert.Contains("Cable:Retracting", o);
        Assert.True(M(2).stunned);
        Assert.Equal(Color.black, P(2).UIandCam.blindScreen.color);
        o = Run(Runs(20, 20));
        Assert.Contains("Cable-Reloading:4", o);
        Assert.Contains("Cable:Ready", o);
        Assert.False(M(2).stunned);
        Assert.Equal(Color.clear, P(2).UIandCam.blindScreen.color);
    }

    [Fact]
    public void J27_DamageDeathAndRespawn()
    {
        Arena(0, 6);
        string shot = Tap("RightBumper") + "run 25\n";
        string o = Run(string.Concat(Enumerable.Repeat(shot, 3)));
        Assert.Contains("Hull:", o);
        Assert.True(P(2).UIandCam.dmg2.activeSelf);
        o = Run(string.Concat(Enumerable.Repeat(shot, 3)));
        Assert.True(M(2).dead);
        Assert.Contains("K:0/D:1", o);
        Assert.Contains("K:1/D:0", o);
        Assert.True(Has("Player2Ragdoll"));
        Assert.Contains(EngineLoop.All<p_Boon>(), b => b.name == "AmmoBoon(Clone)");
        Assert.Equal("HeavyBlast(Clone)", One<Explosion>().name);
        o = Run("pad 2 A\nrun 1\npad 2 A up\nrun 2");
        Assert.False(M(2).dead);
        Assert.Contains("Hull:100/100", o);

        Run("key B\ntap Equals\nup B\nkey H\ntap R\nup H\nrun 1");
        Assert.True(M(1).overhullplates[0].activeSelf);
        Assert.False(M(1).overhullplates[1].activeSelf);
    }

    [Fact]
    public void J29_ViewsAndLight()
    {
        Arena();
        // Back is held throughout, so the d-pad changes the camera view and A the light, not
        // weapons. The unchanged Saiga readout confirms this.
        Run("pad 1 Back\n" + Tap("DPadUp"));
        Assert.Equal("CockpitLoc", M(1).camMount.parent.name);
        Assert.True(P(1).UIandCam.cockpitGraphic.activeSelf);
        Run(Tap("DPadDown"));
        Assert.Equal("DroneLoc", M(1).camMount.parent.name);
        Assert.False(P(1).UIandCam.cockpitGraphic.activeSelf);
        bool lit = M(1).directionalLight.activeSelf;
        Run(Tap("A") + "pad 1 Back up");
        Assert.NotEqual(lit, M(1).directionalLight.activeSelf);
        Assert.Equal("Saiga:6/4", P(1).UIandCam.weptext.text);
    }

    [Fact]
    public void J30_MachineSwitchKeepsPlaceAndHull()
    {
        Arena(0, 6);
        // The hull is lowered first, so the switch can be shown to carry it over: 75 of 100 on the
        // new machine.
        Run("key H\ntap Minus\nup H");
        Vector3 at = M(1).transform.position;
        Assert.Contains("Bulwark", Run("pad 1 LeftStick\n" + Tap("DPadRight") + "run 1"));
        Run("pad 1 LeftStick up\nrun 5");
        Assert.Equal("Bulwark(Clone)", M(1).name);
        Assert.True(Vector3.Distance(at, M(1).transform.position) < 0.01f);
        Assert.Equal(75, Hull(1));
        Assert.Equal("Hull:75/100", P(1).UIandCam.hullText.text);
        Assert.NotEmpty(M(1).GetComponentInChildren<ColorSchemes>().basecolor);
    }
}
