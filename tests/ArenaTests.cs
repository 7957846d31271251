/*
 * Integration tests that load the arena scene and drive it with scripted command strings (key,
 * tap, pad, run, send, click, menu). They then assert on the text a run returns, on component
 * fields, and on engine state such as Time.timeScale and Cursor.lockState. Every fact begins with
 * Arena, and later Run calls inside a fact continue from the state the earlier ones left. Hit
 * skips projectile flight and applies one hit of a chosen type straight to a player's materiel.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests : TestHost
{
    // Loads the arena fresh and runs commands after two frames.
    static string Arena(string commands = "") => Load("arena", "run 2\n" + commands);

    [Fact] // J2
    public void PlayerCountKeysSplitTheScreen()
    {
        // With no extra commands, Arena returns the output of the first two frames, which already
        // carries the default player-count label.
        Assert.Contains("GameManager/Canvas/Labels/Players: Players set at 1", Arena());
        Assert.Contains("Players set at 3", Run("key P\ntap Alpha3\nup P"));
        Assert.True(P(3).gameObject.activeSelf);
        Assert.False(P(4).gameObject.activeSelf);
        // Rects are normalised viewport coordinates. With three players, player 1 gets the
        // full-width upper band (y 0.45, height 0.45) and player 3 the right half of the lower
        // band.
        Assert.Equal(new Rect(0, 0.45f, 1, 0.45f), P(1).GetComponentInChildren<Camera>().rect);
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 0.45f), P(3).GetComponentInChildren<Camera>().rect);
    }

    [Fact] // J3
    public void EscapeAndPadStartPauseAndStopLoopingAudio()
    {
        // Locks the cursor and holds the trigger after a DPadRight tap so the selected weapon,
        // cast below to d_wep_Gun, is firing with looping audio when the pause comes.
        Arena("send GameManager g_GameManager CursorOughtBeLocked true\n" + Tap("DPadRight") + "pad 1 RightBumper\nrun 3");
        var gun = (d_wep_Gun)P(1).co.GetComponentInChildren<WeaponSelector>().selectedWep;
        var audio = gun.GetComponent<Assets.MultiAudioListener.MultiAudioSource>();
        Assert.True(gun.loopaudio && audio.IsPlaying);
        // Escape pauses: time stops, the manager UI shows, looping audio stops and the cursor is
        // freed. B on the pad then undoes all four.
        Assert.Contains("cursor: None", Run("tap Escape"));
        Assert.Equal(0, Time.timeScale);
        Assert.True(g_GameManager.gm.gamemanagerUI.activeInHierarchy);
        Assert.False(audio.IsPlaying);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Run(Tap("B"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(g_GameManager.gm.gamemanagerUI.activeInHierarchy);
        Assert.True(audio.IsPlaying);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The trigger is released first, then Start on pad 1 pauses as Escape did.
        Run("pad 1 RightBumper up\n" + Tap("Start"));
        Assert.True(g_GameManager.gm.paused);
    }

    [Fact] // J4, J5, J6
    public void TimeDamageAndSpeedKeys()
    {
        // A setting changes while its letter key is held. One Equals step moves timescale from 1
        // to 1.05, and damage and speed from x1 to x1.5.
        string o = Arena("key T\ntap Equals\nup T\nkey D\ntap Equals\nup D\nkey S\ntap Equals\nup S");
        Assert.Contains("GameManager/Canvas/Labels/TimeScale: Timescale set to 1.05", o);
        Assert.Contains("GameManager/Canvas/Labels/Damage: Damage Level set to x1.5", o);
        Assert.Contains("GameManager/Canvas/Labels/Speed: Speed Limit set to x1.5", o);
        Assert.Equal(1.05f, Time.timeScale);
        // T+R resets timescale to 1. Two Minus steps take damage from x1.5 down to x0.5, a step of
        // 0.5.
        o = Run("key T\ntap R\nup T\nkey D\ntap Minus\ntap Minus\nup D");
        Assert.Contains("Timescale set to 1", o);
        Assert.Contains("Damage Level set to x0.5", o);
    }

    [Fact] // J7
    public void FuelUseKeysShowTextAndDrain()
    {
        string o = Arena("run 10");
        Assert.Contains("Fuel Use Disabled", o);
        Assert.False(P(1).UIandCam.fuelText.gameObject.activeInHierarchy);
        Assert.Equal(100, P(1).co.fuel);
        // F+R then F+Equals gives x1.1/s, so fuel use is switched on and raised by 0.1. The drop
        // from 100 to 98.9 is 1.1, one second's use at that rate.
        o = Run("key F\ntap R\ntap Equals\nup F\nrun 50");
        Assert.Contains("GameManager/Canvas/Labels/FuelUse: Fuel Use set to x1.1/s", o);
        Assert.Contains("Player/UI/HUD/Cockpit/Fuel: Fuel:99", o);
        Assert.Equal(98.9, P(1).co.fuel, 1);
        Assert.Contains("Fuel Use Disabled", Run("key F\ntap O\nup F"));
    }

    [Fact] // J8, J9
    public void HullModsAndHullKeys()
    {
        // B+Equals raises the player hull cap to 150. K+Alpha1 then R+Alpha1 kill and respawn
        // player 1, so the HUD shows the new cap on a fresh hull.
        string o = Arena("key B\ntap Equals\nup B\nkey K\ntap Alpha1\nup K\nkey R\ntap Alpha1\nup R");
        Assert.Contains("GameManager/Canvas/Labels/PlayerHull: PlayerHullMod set to x1.5", o);
        Assert.Contains("Player/UI/HUD/Hull: Hull:150/100", o);
        Assert.Contains("NonPlayerHullMod set to SuddenDeath", Run("key N\ntap Minus\ntap Minus\nup N"));
        Assert.Contains("Player/UI/HUD/Hull: Hull:125/100", Run("key H\ntap Minus\nup H"));
        // From 125, two Equals steps of 25 would reach 175, but the hull stops at the cap of 150.
        Assert.Contains("Player/UI/HUD/Hull: Hull:150/100", Run("key H\ntap Equals\ntap Equals\nup H"));
        Run("key H\ntap Minus\ntap Minus\ntap R\nup H");
        Assert.Equal(150, P(1).materiel.hull);
    }

    [Fact] // J10
    public void MeleeInstakillKey()
    {
        // With instakill on, one knife hit from player 2 kills player 1 outright, and tapping M
        // again goes back to normal melee.
        Assert.Contains("GameManager/Canvas/Labels/Melee: MeleeInstakill", Arena("tap M"));
        Hit(P(2), P(1), d_antiMateriel.projType.knife);
        Assert.True(P(1).materiel.dead);
        Assert.Contains("Normal Melee", Run("tap M"));
    }

    [Fact] // J12
    public void ShotsFillTheBattleLog()
    {
        Arena("key P\ntap Alpha2\nup P");
        InFront(2, 8);
        // The first burst is a pellet weapon, logged as damage and a pellet count joined by "d-".
        // After DPadRight the second burst is one bullet for 2 damage, logged with a space.
        string o = Run("pad 1 RightBumper\nrun 2\npad 1 RightBumper up\nrun 10\n" + Tap("DPadRight") + "pad 1 RightBumper\nrun 2\npad 1 RightBumper up\nrun 10");
        string[] mine = Log().Where(l => l.StartsWith("Player1>")).ToArray();
        Assert.Matches(@"^Player1> \d+d-\d+pellet >Player2$", mine[0]);
        Assert.Equal("Player1> 2d 1bullet >Player2", mine[1]);
        Assert.Contains("GameManager/Canvas/BattleLog/Content/Record/Target: >Player2", o);
        // ResetLog clears the record text to null, and BattleLogToTop sets the scrollbar back to
        // 0.
        Run("click ResetLog\nsend GameManager g_GameManager BattleLogToTop true");
        Assert.Null(g_GameManager.gm.damagerecordObj.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(0, g_GameManager.gm.scrollball.value);
    }

    [Fact] // J13
    public void RestartAndBackToMainRebindSingletons()
    {
        Arena("tap Escape");
        var old = g_GameManager.gm;
        Run("click Restart\nrun 2");
        // Restart builds a new game manager rather than reusing the paused one. Time is running
        // again, and each singleton exists exactly once.
        Assert.NotSame(old, g_GameManager.gm);
        Assert.Equal(1, Time.timeScale);
        Assert.Single(EngineLoop.All<g_CountOfPlayers>());
        Assert.Same(g_GameManager.gm, EngineLoop.All<g_GameManager>().Single());
        Run("click BackToMain\nrun 5");
        Assert.Empty(EngineLoop.All<g_GameManager>());
        Assert.Single(EngineLoop.All<g_GUIroot>());
    }

    [Fact] // J14
    public void CursorLockAndMouseKeyboardController()
    {
        Arena("send GameManager g_GameManager CursorOughtBeLocked true\nrun 1");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // SetController 5 hands player 1 to mouse and keyboard: held W gives full forward input
        // (lsy 1) and the mech moves forward.
        Run("send Player p_playerController SetController 5\nkey W\nrun 20\nup W");
        Assert.Equal(1, P(1).co.lsy);
        Assert.True(P(1).mechMover.trueVeloLocal.z > 1);
        // SetController 3 moves player 1 to pad 3, and the switch to a pad also releases the
        // cursor lock.
        Run("send Player p_playerController SetController 3\npad 3 LeftStickX -1\nrun 2\npad 3 LeftStickX 0");
        Assert.Equal(-1, P(1).co.lsx);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact] // J11, J15
    public void FreeForAllFactionsSpawnSpotsKillAndRespawnKeys()
    {
        Arena();
        // Each player's faction is its own name, so every other player counts as an enemy.
        Assert.Equal(new[] { "Player1", "Player2", "Player3", "Player4" }, g_GameManager.gm.playerControllers.Select(p => p.faction));
        var spots = g_GameManager.gm.spawnmanager.spawnspots.Select(s => s.position).ToList();
        // IndexOf matches positions exactly, so this checks that all four players stand on four
        // different spawn spots.
        Assert.Equal(4, g_GameManager.gm.playerControllers.Select(p => spots.IndexOf(p.transform.position)).Where(i => i >= 0).Distinct().Count());
        // C switches spawn mode to the centre. K+Alpha1 kills player 1 and counts a death, and
        // R+Alpha1 respawns it on one of the easy spawn spots.
        string o = Run("tap C\nkey K\ntap Alpha1\nup K");
        Assert.Contains("GameManager/SpawnManager/SpawnText: Spawn in Center", o);
        Assert.Contains("Player/UI/HUD/Score: K:0/D:1", o);
        Assert.True(P(1).co.dead);
        Run("key R\ntap Alpha1\nup R");
        Assert.False(P(1).co.dead);
        Assert.True(P(1).UIandCam.cockpitCanvas.activeSelf);
        Assert.Contains(g_GameManager.gm.spawnmanager.easyspawnspots, s => (s.position - P(1).co.transform.position).magnitude < 0.01f);
    }

    [Fact] // J28
    public void BoonsGiveAmmoArmorAndFuel()
    {
        // One shot spends ammo and H+Minus lowers the hull, then F+R turns fuel use on at x1 so
        // all three resources are below full before the boons arrive.
        Arena(Tap("RightBumper") + "key H\ntap Minus\nup H\nkey F\ntap R\nup F\nrun 20");
        Vector3 at = P(1).co.transform.position + Vector3.up * 0.5f;
        float fuel = P(1).co.fuel;
        // Moving every active boon onto player 1 makes all of them get picked up within the next
        // two frames.
        foreach (var b in EngineLoop.All<p_Boon>().Where(b => b.gameObject.activeInHierarchy).ToList()) b.transform.position = at;
        string o = Run("run 2");
        Assert.Contains("Player/UI/HUD/Hull: Hull:100/100", o);
        Assert.Contains("Player/UI/HUD/Cockpit/Weapon: Saiga:5/6", o);
        Assert.True(P(1).co.fuel > fuel + 49);
        Assert.DoesNotContain(EngineLoop.All<p_Boon>(), b => b.gameObject.activeInHierarchy);
    }

    [Fact] // J33
    public void FireControlDistanceCrosshairAndZoom()
    {
        Arena("key P\ntap Alpha3\nup P");
        InFront(2, 10);
        InFront(3, 20);
        Assert.Matches(@"Player/UI/HUD/Cockpit/Distance: 9\.\d+m", Run("run 2"));
        Assert.Equal(Color.red, P(1).UIandCam.crosshair.color);
        // With player 2 now an ally and nearer than enemy player 3, the crosshair goes green, so
        // the nearer unit decides its colour.
        P(2).faction = P(1).faction; // an ally in front of an enemy
        Run("run 2");
        Assert.Equal(Color.green, P(1).UIandCam.crosshair.color);
        Run("pad 1 LeftTrigger 1\nrun 2");
        Assert.Equal(15, P(1).GetComponentInChildren<Camera>().fieldOfView);
    }

    /// <summary>
    /// Builds a bare d_antiMateriel of the given type, owned by the attacker, and applies it
    /// straight to the target's materiel, bypassing flight and collision.
    /// </summary>
    static void Hit(DamageDealer from, p_playerController to, d_antiMateriel.projType type)
    {
        var am = new GameObject("Hit").AddComponent<d_antiMateriel>();
        am.damagedealer = from;
        am.type = type;
        to.materiel.materielTakeDamage(am);
    }

    [Fact]
    public void DamageFollowsProjTypeDamageLevelAndHullMod()
    {
        Arena("key D\ntap Equals\nup D\nkey B\ntap Equals\nup B\nkey H\ntap R\nup H");
        // Expected damage per projType in enum order at damage level x1.5, with a hull of 150
        // after H+R. Index (int)t only works while the enum values run 0 to 6 in this order. For
        // example, the first type takes 150 down to 147, and one type is per-frame damage (50 *
        // deltaTime).
        var dmg = new[] { 3f, 67.57f, 25, 50 * Time.deltaTime, 50, 50, 4.5f };
        foreach (d_antiMateriel.projType t in System.Enum.GetValues(typeof(d_antiMateriel.projType)))
        {
            // Resets the hull before each hit so every loss is measured from 150.
            P(1).materiel.FullHealth();
            Hit(P(2), P(1), t);
            Assert.Equal(150 - dmg[(int)t], P(1).materiel.hull, 1);
        }
    }

    [Fact]
    public void MergedHitsAreFlushedNamingTheirOwnTarget()
    {
        Arena();
        var gm = g_GameManager.gm;
        gm.ResetBattleLog();
        // Consecutive pellet hits on one target merge: three hits of 2 on player 2 make
        // "6d-3pellet". The hit on player 3 flushes that record and opens its own, and the kill
        // bullet flushes again with "(kill)".
        foreach (var t in new[] { 2, 2, 2, 3 }) gm.RecordDamage(P(1), P(t).materiel, d_antiMateriel.projType.pellet, 2, false);
        gm.RecordDamage(P(1), P(3).materiel, d_antiMateriel.projType.bullet, 2, true);
        Assert.Equal(new[] { "Player1> 6d-3pellet >Player2", "Player1> 2d-1pellet >Player3", "Player1> 2d 1bullet(kill) >Player3" }, Log());
    }

    [Fact]
    public void SpawnSpotsRepeatOnlyAfterAllAreUsed()
    {
        for (int seed = 0; seed < 5; seed++)
        {
            Arena();
            Random.InitState(seed);
            var s = g_GameManager.gm.spawnmanager;
            // Eight draws make two rounds; each round of four must cover all four spots, for every
            // seed from 0 to 4.
            var drawn = Enumerable.Range(0, 8).Select(_ => s.GetRandomSpawnSpot()).ToList();
            Assert.Equal(4, drawn.Take(4).Distinct().Count());
            Assert.Equal(4, drawn.Skip(4).Distinct().Count());
        }
    }
}
