/*
 * Drives longer battles on the first level, with machines, bosses, civilians, barrels, pickups and
 * scenery added through Scenes in StartBattle's action, and checks how each one behaves and how
 * the round ends. Play holds the shared moves: a tougher player, several shots at one point,
 * finding a soldier or droid that stopped to shoot, killing one with head shots, and reading the
 * end screen and its recorded cause. Machines are shot through ShootStill, which aims with a drag
 * and waits for the target to stop before tapping. The later tests cover edge cases: a barrel
 * restored by a retry, spawn points on a moving parent, grenade throws, crouch timing, turret tilt
 * and a machine-gun burst fired again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's hands and eyes in a battle, shared by BattleWorldTests and EndRuleTests.</summary>
internal static class Play {
    /// <summary>Inside a battle's build: more health, so the player outlasts the soldiers' fire (scene data).</summary>
    public static void Tough(int health = 1000) {
        // Sets maxHealth on the scene's PlayerHealth: 1000 by default, 100000 where a test waits
        // for a minute.
        UnityEngine.Object.FindObjectOfType<PlayerHealth>().maxHealth = health;
    }

    public static void Shoot(Vector3 point, int taps = 1) {
        Program.AimAt(point);
        // Each tap is a separate shot at the same aim.
        for (int i = 0; i < taps; i++) {
            Program.Tap();
        }
    }

    /// <summary>A live soldier (or droid) that stopped to shoot, standing near x when x is given.</summary>
    public static EnemySoldier Ready(bool droid, float x = float.NaN) {
        foreach (EnemySoldier enemy in UnityEngine.Object.FindObjectsOfType<EnemySoldier>()) {
            // Alive means health above zero. droid chooses EnemyDroid or plain soldiers; when x is
            // given, the enemy must be within 0.5 units of it (NaN accepts any x). Returns the
            // first match, or null.
            if (enemy.IsShootStarted() && enemy.GetComponent<EnemyHealth>().GetCurrentHealth() > 0 && (enemy is EnemyDroid) == droid
                && (float.IsNaN(x) || Mathf.Abs(enemy.transform.position.x - x) < 0.5f)) {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>Waits for a soldier (or droid) in position and shoots its head until it dies.</summary>
    public static EnemySoldier Kill(bool droid = false) {
        EnemySoldier enemy = null;
        Program.WaitFor("an enemy in position", () => (enemy = Ready(droid)) != null, 30);
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();
        // Each pass fires three head shots; after 20 passes the assertion fails, which is the
        // message's 60 shots.
        for (int aim = 0; health.GetCurrentHealth() > 0; aim++) {
            Assert.True(aim < 20, "the enemy survived 60 shots");
            // A droid hides (no colliders) while it teleports.
            Program.WaitFor("the enemy to show", () => enemy.bulletColliders[0].enabled, 15);
            // The head position is read again on each pass, since the enemy may have moved.
            Shoot(enemy.GetComponentInChildren<EnemySoldierHead>().transform.position, 3);
        }
        return enemy;
    }

    public static GameEndDisplayController EndScreen() {
        return UnityEngine.Object.FindObjectOfType<CanvasProvider>().GetStartEndPanel().gameEndDisplayController;
    }

    /// <summary>Waits for the end screen's title and returns the cause the panel was given.</summary>
    public static GameController.EndCause WaitEnd(string title, float seconds = 5) {
        Text text = EndScreen().endTitleText;
        // Waits up to seconds until the title is visible and shows the given text.
        Program.WaitFor("the end screen \"" + title + "\"", () => text.gameObject.activeInHierarchy && text.text == title, seconds);
        // The cause is read by name from the StartEndPanel.
        return Program.Get<GameController.EndCause>(UnityEngine.Object.FindObjectOfType<CanvasProvider>().GetStartEndPanel(), "gameEndCause");
    }

    /// <summary>Opens the game from its startup scene (LevelUtil and AdManager kept) with an ad ready.</summary>
    public static void StartGameWithAdReady() {
        // Waits up to 5 s for the main menu, then marks an ad ready.
        Host.LoadScene(Scenes.StartupScene);
        Program.WaitScene(Scenes.MainMenuScene, 5);
        Host.SetAdReady(true);
    }
}

/// <summary>Jobs 24-29 and 33: machines, air attack, bosses, civilians, barrels, hearts, ambient effects; and soldiers' spots, grenades and crouches.</summary>
public class BattleWorldTests : GameTest {
    [Theory]
    [InlineData("Tank")]
    [InlineData("Helicopter")]
    [InlineData("CombatPlane")]
    [InlineData("Turret")]
    [InlineData("FixedWeapon")]
    public void Job24_MachinesPatrolFireTakeWeakPointHitsAndExplode(string kind) {
        // boss stays null in the turret and fixed-weapon cases; InShootingSession only reads it
        // for the tank and the helicopter.
        BossManager boss = null;
        StartBattle(1, () => {
            Play.Tough();
            // No soldiers, so only the machine fires at the player.
            Hands.NoSoldiers();
            Vector3 spot = new Vector3(-8, 4, 22);
            switch (kind) {
                case "Tank": boss = Scenes.AddTankBoss(); break;
                case "Helicopter": boss = Scenes.AddHelicopterBoss(); break;
                case "CombatPlane": boss = Scenes.AddCombatPlaneBoss(); break;
                case "Turret": Scenes.AddTurrets(spot); break;
                default: Scenes.AddFixedWeapons(spot); break;
            }
        });
        PlayerHealth player = Find<PlayerHealth>();
        MachineBehavior machine = null;
        Program.WaitFor("the machine", () => (machine = Find<MachineBehavior>()) != null, 2);
        ParticleSystem gun = machine.GetComponentInChildren<MachineGunFire>().muzzleFlash;
        // Allows up to 20 s for the first burst; the machine must then be where its kind fires
        // from.
        Program.WaitFor("the machine to fire", () => gun.isPlaying, 20);
        Assert.True(InShootingSession(machine, boss), kind + " fired at " + machine.transform.position);
        int before = player.GetRemainHealthRatio();
        Program.WaitFor("the burst to end", () => !gun.isPlaying, 2);
        // The whole burst must cost at least 3 points of health.
        Assert.True(player.GetRemainHealthRatio() <= before - 3, "the burst hit the player");

        MachineHealth health = machine.machineHealth;
        // Worn down (the bosses have 1800 to 4000).
        health.currentHealth = 50;
        // From 50: a hit off the weak point takes 10 (to 40); each weak-point hit takes 20 (to 20,
        // then 0); the last one sets off the explosion.
        Transform weakPoint = machine.GetComponentInChildren<MachineWeakPoint>().transform;
        ShootStill(() => machine.transform.position + machine.transform.up);
        Assert.Equal(40, health.GetCurrentHealth());
        ShootStill(() => weakPoint.position);
        Assert.Equal(20, health.GetCurrentHealth());
        ShootStill(() => weakPoint.position);
        Program.WaitFor("the explosion", () => machine.explosion.GetComponent<ParticleSystem>().isPlaying, 2);
        // The wreck must deactivate within 2 s.
        Program.WaitFor("the wreck to go", () => !machine.gameObject.activeInHierarchy, 2);
        Assert.Equal(0, Host.ErrorCount);
    }

    /// <summary>
    /// Where each kind fires from: the tank stopped at its shooting area, the plane crossing its
    /// area, the helicopter hovering away from its spawn, the turret turned to the player.
    /// </summary>
    private static bool InShootingSession(MachineBehavior machine, BossManager boss) {
        Vector3 at = machine.transform.position;
        MachineShootingSectionMovement patrol = machine.GetComponent<MachineShootingSectionMovement>();
        MachineTurretWeapon turret = machine.GetComponentInChildren<MachineTurretWeapon>();
        if (machine is Tank) {
            // For the tank, the area is the second waypoint of the first holder in the boss's
            // spawner; the tank must be within 0.5 units of it with inShootingArea set.
            Vector3 area = boss.machineSpawner.wayPointHolderList[0].GetWayPoints()[1].transform.position;
            return patrol.inShootingArea && Vector3.Distance(at, area) < 0.5f;
        }
        if (machine is Helicopter) {
            // Helicopter: height between 1 and 6, and more than 1 unit from its spawn position.
            return at.y > 1 && at.y < 6 && Vector3.Distance(at, boss.machineSpawner.spawnInfo.position) > 1;
        }
        if (turret != null) {
            // Turret: directions are compared on the ground plane; a dot above 0.9998 allows about
            // 1.1 degrees.
            Vector3 facing = turret.turret.transform.forward, toPlayer = Find<Player>().transform.position - turret.turret.transform.position;
            facing.y = toPlayer.y = 0;
            return Vector3.Dot(facing.normalized, toPlayer.normalized) > 0.9998f;
        }
        // Other machines, such as the plane and the fixed weapon, pass when they have no patrol or
        // their patrol is in its area.
        return patrol == null || patrol.inShootingArea;
    }

    /// <summary>
    /// Aims at the point, coming from above it so the aim is a drag and not a tap, until the point
    /// held still meanwhile, then taps.
    /// </summary>
    private static void ShootStill(Func<Vector3> point) {
        for (int aim = 0; ; aim++) {
            Assert.True(aim < 60, "the target never held still");
            Program.AimAt(point() + Vector3.up * 3);
            // The point is read before and after the second AimAt; a move under 0.2 units means
            // the target held still.
            Vector3 at = point();
            Program.AimAt(at);
            if (Vector3.Distance(at, point()) < 0.2f) {
                break;
            }
        }
        // Only this tap shoots; the AimAt calls above don't.
        Program.Tap();
    }

    [Fact]
    public void Job25_AirAttackPlaneFliesItsRouteFiresAndIsReplaced() {
        AirAttackManager air = null;
        StartBattle(1, () => {
            // 100000 health, so the player survives a route that may take up to 60 s.
            Play.Tough(100000);
            air = Scenes.AddAirAttack();
        });
        MachineWayPoint[] route = air.machineSpawner.wayPointHolderList[0].GetWayPoints();
        // start and end are the route's first and last waypoints.
        Vector3 start = route[0].transform.position, end = route[route.Length - 1].transform.position;
        AirAttackPlane plane = null;
        Program.WaitFor("the plane", () => (plane = Find<AirAttackPlane>()) != null, 2);
        ParticleSystem gun = plane.GetComponentInChildren<MachineGunFire>().muzzleFlash;
        bool fired = false;
        Program.WaitFor("the plane at its route's end", () => {
            // fired stays true once the muzzle flash has played on any frame.
            fired |= gun.isPlaying;
            return (plane.transform.position - end).magnitude < 0.5f;
        }, 60);
        // After the end, the same plane object must be active again near the start within 2 s.
        Program.WaitFor("the plane replaced at the start", () => plane.gameObject.activeSelf && (plane.transform.position - start).magnitude < 0.5f, 2);
        Assert.True(fired, "the plane fired on its way");
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job26_RoundIsWonOnlyAfterEveryBossIsDead() {
        GameController game = StartBattle(1, () => {
            Play.Tough();
            // Two droid bosses are added alongside the level's soldiers.
            Scenes.AddDroidBoss(2);
        });
        Text bossCount = Find<CanvasProvider>().GetBossCountText();
        Assert.Equal("2", bossCount.text);
        // The ready screen shows the boss count too.
        Assert.Equal("Boss Count : 2", Find<GameStartDisplayController>().bossCountText.text);
        // Kills every mission soldier first; two seconds later the round must still be running.
        for (int i = 0; i < Scenes.MissionEnemyCount; i++) {
            Play.Kill();
        }
        Host.Run(2);
        Assert.True(game.isInGame(), "no win while a boss lives");
        // Each droid kill lowers the boss count, 2 to 1 to 0; the second kill must be a different
        // droid, and only then comes "Mission Complete!" with the Win cause.
        EnemySoldier first = Play.Kill(true);
        Program.WaitFor("the boss count to drop", () => bossCount.text == "1", 3);
        Assert.True(game.isInGame());
        Assert.NotSame(first, Play.Kill(true));
        Assert.Equal(GameController.EndCause.Win, Play.WaitEnd("Mission Complete!"));
        Assert.Equal("0", bossCount.text);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job27_CiviliansComeAndGoAndHittingOneLosesTheRound() {
        GameController game = StartBattle(1, () => {
            Play.Tough();
            // Civilians appear at (-2, 0, 14) and (2, 0, 14).
            Scenes.AddCivilians(new Vector3(-2, 0, 14), new Vector3(2, 0, 14));
        });
        Civilian first = null, second = null;
        Program.WaitFor("a civilian", () => (first = Find<Civilian>()) != null, 5);
        // The first civilian must leave within 11 s and another must come within 5 s.
        Program.WaitFor("the civilian to leave", () => !first.gameObject.activeSelf, 11);
        Program.WaitFor("another civilian", () => (second = Find<Civilian>()) != null, 5);
        Play.Shoot(second.transform.position + Vector3.up);
        // The shot one unit above the civilian's origin doesn't end the round at once; the end
        // screen then shows the CivilianKilled cause.
        Assert.True(game.isInGame(), "the round ends after the civilian's death");
        Assert.Equal(GameController.EndCause.CivilianKilled, Play.WaitEnd("Never kill a civilian"));
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job28_ShotBarrelExplodesAndKillsTheSoldierNearIt() {
        BarrelManager barrels = null;
        StartBattle(1, () => {
            Play.Tough();
            // Barrels at x = -9 and 9, each beside a soldier spot at x = -5 or 5.
            barrels = Scenes.AddBarrels(new Vector3(-9, 0, 20), new Vector3(9, 0, 20));
        });
        EnemySoldier near = null;
        Program.WaitFor("a soldier beside a barrel", () => (near = Play.Ready(false, -5) ?? Play.Ready(false, 5)) != null, 30);
        // The barrel on the soldier's side: index 0 for negative x, otherwise 1.
        Barrel barrel = barrels.barrels[near.transform.position.x < 0 ? 0 : 1];
        Text enemyCount = GameObject.FindGameObjectWithTag("EnemyCountText").GetComponent<Text>();
        // The shot aims 0.6 units above the barrel's origin.
        Play.Shoot(barrel.transform.position + new Vector3(0, 0.6f, 0));
        // The hit hides the renderer, plays the sound and kills the nearby soldier at once.
        Assert.False(barrel.GetComponent<Renderer>().enabled);
        Assert.True(barrel.explosionSound.isPlaying);
        Assert.True(near.GetComponent<EnemyHealth>().GetCurrentHealth() <= 0);
        Program.WaitFor("the kill to be counted", () => enemyCount.text == "2", 3);
        Program.WaitFor("the barrel to go", () => !barrel.gameObject.activeSelf, 2);
        // 1 - index picks the other barrel, which must still be visible.
        Assert.True(barrels.barrels[1 - Array.IndexOf(barrels.barrels, barrel)].GetComponent<Renderer>().enabled);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job29_HeartPickupHealsThePlayer() {
        Vector3 spot = new Vector3(-2, 4, 14);
        StartBattle(1, () => {
            Play.Tough();
            Scenes.AddPickups<HeartPickupAction>("Hearts", spot);
        });
        PlayerHealth player = Find<PlayerHealth>();
        // The heart is only tested once the player is hurt.
        Program.WaitFor("the player to be hit", () => player.GetRemainHealthRatio() < 100, 15);
        PickupItem heart = null;
        // shown also stores the found item in heart for the later checks; a pickup matches only by
        // exact position.
        Func<PickupItem> shown = () => heart = Array.Find(UnityEngine.Object.FindObjectsOfType<PickupItem>(), item => item.transform.position == spot);
        // Waits up to 9 s for any current heart to go, then up to 3 s for a new one.
        Program.WaitFor("no heart", () => shown() == null, 9);
        Program.WaitFor("a new heart", () => shown() != null, 3);
        Play.Shoot(spot);
        // One shot on the heart heals the player back to 100.
        Assert.Equal(100, player.GetRemainHealthRatio());
        Program.WaitFor("the heart to go", () => !heart.gameObject.activeSelf, 2);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job33_AmbientEffectsRunThroughTheRound() {
        ParticleSystem rain = null, clouds = null;
        LightningEffect lightning = null;
        Transform buoy = null, bobber = null, billboard = null, wheel = null;
        StartBattle(1, () => {
            Play.Tough();
            // Rain is a child of Weather, which carries the WeatherEffect.
            rain = Host.Create("Rain", Host.Create("Weather")).AddComponent<ParticleSystem>();
            rain.transform.parent.gameObject.AddComponent<WeatherEffect>();
            lightning = Host.Create("Lightning").AddComponent<LightningEffect>();
            lightning.directionalLight = Host.Create("Sun").AddComponent<Light>();
            // The light starts at intensity 1, so the flash to 3 and the return to 1 can be told
            // apart.
            lightning.directionalLight.intensity = 1;
            lightning.lightning = Host.Create("Bolt").AddComponent<ParticleSystem>();
            lightning.thunderSound = lightning.gameObject.AddComponent<AudioSource>();
            lightning.thunderSound.clip = new AudioClip();
            clouds = Host.Create("Clouds").AddComponent<ParticleSystem>();
            clouds.gameObject.AddComponent<CloudParticle>();
            // Played then paused, so the later isPlaying check shows CloudParticle setting it
            // playing again.
            clouds.Play();
            clouds.Pause();
            // A 100 by 100 collider under the buoy, for FloatingObject to hover over at height 4.
            Host.Create("Sea").AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            buoy = Host.Create("Buoy").transform;
            buoy.position = new Vector3(0, 3, 30);
            buoy.gameObject.AddComponent<Rigidbody>();
            buoy.gameObject.AddComponent<FloatingObject>().hoverHeight = 4;
            MoveUpDownObject bob = Host.Create("Bobber").AddComponent<MoveUpDownObject>();
            bob.lowerLocalY = -1;
            bob.upperLocalY = 1;
            // Both durations are 0.5 s, so the bobber moves between -1 and 1 every half second.
            bob.durationMin = bob.durationMax = 0.5f;
            bobber = bob.transform;
            billboard = Host.Create("Billboard").transform;
            billboard.gameObject.AddComponent<FaceCamera>();
            wheel = Host.Create("Wheel").transform;
            // 90 degrees a second about z: after 0.5 s about 45, checked between 43 and 47.
            wheel.gameObject.AddComponent<LoopRotate>().rotation = new Vector3(0, 0, 90);
        });
        // Created after the round has started, unlike the objects above.
        GameObject river = Host.Create("River");
        InfinteFlowingObject flow = river.AddComponent<InfinteFlowingObject>();
        // The piece leaves once x passes -3, and a new one from the prefab appears at (10, 0, 0).
        flow.outofScreenPosition = -3;
        flow.spawnPosition = new Vector3(10, 0, 0);
        flow.spawnPrefab = Host.Create("NextRiver");
        Host.MakePrefab(flow.spawnPrefab);
        FlashBlinker mark = Host.Create("Mark").AddComponent<FlashBlinker>();
        // The mark has one normal and one white child to switch between.
        mark.normalAppearances = new GameObject[] { Host.Create("Normal", mark.gameObject) };
        mark.whiteAppearances = new GameObject[] { Host.Create("White", mark.gameObject) };
        // After one frame, rain and clouds must be playing.
        Host.Step();
        Assert.True(rain.isPlaying && clouds.isPlaying, "rain and clouds");
        Program.WaitFor("the mark to blink white", () => !mark.normalAppearances[0].activeSelf && mark.whiteAppearances[0].activeSelf, 0.5f);
        Host.Run(1);
        Assert.True(mark.normalAppearances[0].activeSelf && !mark.whiteAppearances[0].activeSelf, "the mark settles");
        // A destroyed Unity object compares equal to null.
        Assert.True(river == null, "the river piece left the screen");
        Assert.True(Array.Exists(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.position == flow.spawnPosition), "a new piece");
        Assert.True(Quaternion.Angle(billboard.rotation, Camera.main.transform.rotation) < 1, "billboard faces the camera");
        Quaternion turned = wheel.rotation;
        Host.Run(0.5f);
        Assert.InRange(Quaternion.Angle(turned, wheel.rotation), 43f, 47f);
        Program.WaitFor("the bobber to rise", () => bobber.localPosition.y >= 0.7f, 1);
        Program.WaitFor("the bobber to sink", () => bobber.localPosition.y <= -0.7f, 1);
        // The buoy must have settled between 0.5 and 4.5.
        Assert.InRange(buoy.position.y, 0.5f, 4.5f);
        // Lightning may take up to 21 s.
        Program.WaitFor("lightning", () => lightning.lightning.isPlaying, 21);
        Program.WaitFor("the flash", () => lightning.directionalLight.intensity == 3, 1);
        Program.WaitFor("the light back", () => lightning.directionalLight.intensity == 1, 1);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Barrel_IsBackAfterRetryAndExplodesAgain() {
        BarrelManager barrels = null;
        // No Tough here, so the default player is killed within 30 s and Retry appears.
        GameController game = StartBattle(1, () => barrels = Scenes.AddBarrels(new Vector3(-9, 0, 20)));
        Barrel barrel = barrels.barrels[0];
        Vector3 middle = barrel.transform.position + new Vector3(0, 0.6f, 0);
        Play.Shoot(middle);
        Program.WaitFor("the barrel to go", () => !barrel.gameObject.activeSelf, 2);
        Play.WaitEnd("You are dead!", 30);
        Button retry = Play.EndScreen().failRetryButton;
        Program.WaitFor("Retry", () => retry.gameObject.activeInHierarchy, 2);
        // Retry goes back to the ready screen and its Start button.
        Host.Click(retry.gameObject);
        Button start = Find<GameStartDisplayController>().startButton;
        Program.WaitFor("the Start button", () => start.gameObject.activeInHierarchy, 6);
        // The same barrel object must be active and visible again before the new round.
        Assert.True(barrel.gameObject.activeSelf && barrel.GetComponent<Renderer>().enabled, "the barrel is back");
        Host.Click(start.gameObject);
        Program.WaitFor("the round to start", () => game.isInGame(), 3);
        Play.Shoot(middle);
        Assert.False(barrel.GetComponent<Renderer>().enabled);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void SpawnPointsOnAMovingParentOutOfView_WaitUntilItComesIntoView() {
        Transform truck = null;
        StartBattle(1, () => {
            Play.Tough();
            truck = Host.Create("Truck").transform;
            foreach (EnemySpawnInfo info in Hands.Spawner().spawnInfos) {
                info.transform.SetParent(truck);
                info.transformParent = truck;
            }
            // Every spawn point is parented to the truck, which is placed at x = 60, out of view.
            truck.position = new Vector3(60, 0, 0);
        });
        // Three seconds out of view must spawn nothing.
        Host.Run(3);
        Assert.Null(Find<EnemySoldier>());
        // Once the truck is at the origin, a soldier must spawn within 3 s as the truck's child.
        truck.position = Vector3.zero;
        EnemySoldier soldier = null;
        Program.WaitFor("a soldier from the truck", () => (soldier = Find<EnemySoldier>()) != null, 3);
        Assert.Same(truck, soldier.transform.parent);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MinigunSoldierWithAGrenade_ShowsItsWeaponAfterTheThrowOrBackWithAnRPG(bool killed) {
        StartBattle(1, () => {
            Play.Tough();
            Hands.Spawner().spawnSetting.max_enemy_count_on_screen = 1;
            foreach (EnemySpawnInfo info in Hands.Spawner().spawnInfos) {
                // Every first path's waypoint is marked with gernadeThrow.
                info.movePathList[0].GetComponentInChildren<EnemyWayPoint>().gernadeThrow = true;
            }
        });
        EnemySoldier soldier = null;
        // isWeaponSaved is read by name; waits up to 60 s for a soldier with it set.
        Program.WaitFor("a soldier with a grenade", () => (soldier = Find<EnemySoldier>()) != null && Program.Get<bool>(soldier, "isWeaponSaved"), 60);
        WeaponType weapon = killed ? WeaponType.RPG : WeaponType.Minigun;
        if (killed) {
            // The spawner is switched to RPG soldiers before the kill, so the same object comes
            // back with an RPG.
            Hands.Spawner().onlyRpgSoldier = true;
            Play.Kill();
            Program.WaitFor("the soldier to go", () => !soldier.gameObject.activeSelf, 2);
            Program.WaitFor("the soldier back with an RPG", () => soldier.gameObject.activeSelf, 5);
        }
        // In the killed case, waits for the soldier to go again; otherwise waits for isWeaponSaved
        // to clear.
        Program.WaitFor("its attack to end", () => killed ? !soldier.gameObject.activeSelf : !Program.Get<bool>(soldier, "isWeaponSaved"), 20);
        Assert.Equal(weapon, soldier.GetComponentInChildren<EnemySoldierShoot>().GetWeaponType());
        Dictionary<string, int> ints = Program.Get<Dictionary<string, int>>(soldier.GetComponent<Animator>(), "m_Ints");
        // m_Ints is read from the Animator by name; its WeaponType_int must equal the weapon's
        // animation index, like the shoot component's type.
        Assert.Equal((int)Weapon.GetWeaponAnimationIndexOfType(weapon), ints["WeaponType_int"]);
    }

    [Fact]
    public void SoldierKilledAsItsCrouchEnds_NeitherChargesAgainNorComesBackCrouched() {
        StartBattle(1, () => {
            Play.Tough();
            Hands.Spawner().spawnSetting.max_enemy_count_on_screen = 1;
            foreach (EnemySpawnInfo info in Hands.Spawner().spawnInfos) {
                info.movePathList[0].GetComponentInChildren<EnemyWayPoint>().crouchable = true;
            }
        });
        EnemySoldier soldier = null;
        // crouched and crouchTimer are read by name.
        Program.WaitFor("a crouching soldier", () => (soldier = Find<EnemySoldier>()) != null && Program.Get<bool>(soldier, "crouched"), 30);
        Program.AimAt(soldier.GetComponentInChildren<EnemySoldierHead>().transform.position);
        // Waits until less than half a second of the crouch remains, so the kill lands as the
        // crouch ends.
        Program.WaitFor("the crouch's last half second", () => Program.Get<float>(soldier, "crouchTimer") < 0.5f, 3);
        for (int i = 0; soldier.GetComponent<EnemyHealth>().GetCurrentHealth() > 0; i++) {
            // At most five taps, each while crouchTimer is still above zero.
            Assert.True(i < 5 && Program.Get<float>(soldier, "crouchTimer") > 0, "killed while crouched");
            Program.Tap();
        }
        Host.Run(0.9f);
        // 0.9 s after the kill, the dead soldier's attack bar must be off.
        Assert.False(soldier.GetComponent<EnemyProgress>().attackTimeProgressImage.enabled, "the dead soldier's attack bar");
        Program.WaitFor("the soldier back", () => soldier.gameObject.activeSelf && soldier.GetComponent<EnemyHealth>().GetCurrentHealth() > 0, 5);
        // When it comes back alive, Crouch_b is false.
        Assert.False(Program.Get<Dictionary<string, bool>>(soldier.GetComponent<Animator>(), "m_Bools")["Crouch_b"], "back crouched");
    }

    [Fact]
    public void TurretTurnedByTween_TiltsItsBarrelToThePlayer() {
        StartBattle(1, () => {
            Play.Tough();
            Hands.NoSoldiers();
            // objectFacingZDirection is set on the prefab's turret weapon before the round.
            Scenes.AddTurrets(new Vector3(-8, 4, 22)).spawnPrefab.GetComponentInChildren<MachineTurretWeapon>().objectFacingZDirection = true;
        });
        MachineTurretWeapon turret = null;
        Program.WaitFor("the turret", () => (turret = Find<MachineTurretWeapon>()) != null, 2);
        ParticleSystem gun = turret.GetComponent<MachineGunFire>().muzzleFlash;
        // Allows up to 25 s before the turret fires.
        Program.WaitFor("the turret to fire", () => gun.isPlaying, 25);
        Transform barrel = turret.barrelHolder.transform;
        Vector3 to = Find<Player>().GetPositionForEmeny().position - barrel.position;
        // Expected tilt in degrees, from the drop over the horizontal distance: a target 4 below
        // and 8 away gives atan2(4, 8) ≈ 26.57.
        float drop = (float)(Math.Atan2(-to.y, new Vector3(to.x, 0, to.z).magnitude) * 180 / Math.PI);
        // The barrel's local z angle must be within 0.5 degrees of it.
        Assert.InRange(barrel.localRotation.eulerAngles.z, drop - 0.5f, drop + 0.5f);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void MachineGunFiredAgainAfterAStop_EndsOnceOnItsOwnTime() {
        StartBattle(1, () => {
            Play.Tough();
            Hands.NoSoldiers();
            Scenes.AddFixedWeapons(new Vector3(-8, 4, 22));
        });
        MachineGunFire gun = null;
        Program.WaitFor("the fixed gun", () => (gun = Find<MachineGunFire>()) != null, 2);
        int ends = 0;
        // ends counts calls of the end callback.
        gun.Fire(Vector3.zero, 80, () => ends++);
        Host.Run(0.2f);
        // Stopped after 0.2 s and fired again at once; 2.5 s later exactly one callback must have
        // run.
        gun.StopFire();
        gun.Fire(Vector3.zero, 80, () => ends++);
        Host.Run(2.5f);
        Assert.Equal(1, ends);
    }
}
