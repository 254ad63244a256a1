/*
 * Plays the first level's battle through simulated input and checks what the screen, the weapons,
 * the enemies and the player's health show afterwards. Each test either loads the level scene
 * itself or calls StartBattle with an optional action that changes the scene first, such as no
 * soldiers, a tougher player or extra paths. It then drives Host's pointer and clock and Program's
 * aim and tap helpers. The static Hands class holds the shared moves: finding the spawner,
 * dragging from the screen centre over twelve frames, waiting for a soldier charging at its spot,
 * and shooting stars and spending them on loads. Most tests end by requiring Host.ErrorCount to be
 * zero, so a logged error fails a test even when its other assertions pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle's jobs 13-23 (round start, aim, shots, auto fire, rocket, weapon switch, star loads,
/// zoom, enemy soldiers, enemy fire, the player's death), played through the example's Level1
/// scene with the player's hands of Program, and the rules of damage, touch and enemy fire.
/// </summary>
public class BattleTests : GameTest {

    // ---- The jobs.

    [Fact]
    public void Job13_RoundStartShowsReadyScreenThenRunsTimerAndSpawning() {
        // Loads the scene directly instead of through StartBattle, so the ready screen can be
        // checked before anything is pressed.
        Host.LoadScene(LevelUtil.GetLevelName(1));
        GameStartDisplayController ready = Find<GameStartDisplayController>();
        // The Start button may take a while to appear, so up to six seconds are allowed.
        Program.WaitFor("the Start button", () => ready.startButton.gameObject.activeInHierarchy, 6);
        Assert.True(ready.titleText.gameObject.activeSelf && ready.enemyCountText.gameObject.activeSelf);
        Assert.Equal("Battle 01", ready.titleText.text);
        // The count of 3 is the level's data; later tests watch the EnemyCountText label fall from
        // this 3 when a kill is counted.
        Assert.Equal("Enemy Count : 3", ready.enemyCountText.text);
        Assert.Equal("Time : 2:00", ready.timeText.text);
        // A second of play before Start must neither begin the round nor spawn a soldier.
        Host.Run(1);
        Assert.False(GameController.instance.isInGame());
        Assert.Null(Find<EnemySoldier>());

        Host.Click(ready.startButton.gameObject);
        Program.WaitFor("the round to start", () => GameController.instance.isInGame(), 3);
        Assert.False(ready.titleText.gameObject.activeSelf || ready.startButton.gameObject.activeSelf);
        // The 2.5 seconds cover the camera's move to within 0.2 units of (0, 2, -10) and the first
        // spawn; the timer label is expected to read 1:57 from a start of 2:00.
        Host.Run(2.5f);
        Assert.True(Vector3.Distance(new Vector3(0, 2, -10), Camera.main.transform.position) < 0.2f);
        Assert.Equal("1:57", Hands.Label("TimerText").text);
        Assert.NotNull(Find<EnemySoldier>());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job14_DragMovesCrosshairAndWeaponFollows() {
        // NoSoldiers keeps the spawner off, so nothing else acts during the drag.
        StartBattle(1, Hands.NoSoldiers);
        Transform crosshair = Find<CrosshairMovement>().transform;
        Vector3 start = crosshair.position;
        // A 100 by -50 pixel drag must move the crosshair by (2, -1, 0) world units, which is 50
        // pixels per unit; a negative pixel y gives a negative world y.
        Hands.Drag(100, -50);
        Assert.True(Vector3.Distance(start + new Vector3(2, -1, 0), crosshair.position) < 0.01f, "crosshair at " + crosshair.position);
        // The weapon turns toward the crosshair over time, so 0.2 s pass before its forward axis
        // is compared; a dot above 0.9999 means within about 0.8 degrees.
        Host.Run(0.2f);
        Transform ak = Hands.Selected().transform;
        Vector3 toCrosshair = (crosshair.position - ak.position).normalized;
        Assert.True(Vector3.Dot(ak.forward, toCrosshair) > 0.9999f);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job15_SingleShotsWoundAndKillSoldierAndCountIt() {
        // StartBattle with no action lets soldiers spawn, so there is a target.
        StartBattle();
        // The soldier is charging at its spot, so it stands still while being shot.
        EnemySoldier soldier = Hands.WaitReadyEnemy();
        EnemyHealth health = soldier.GetComponent<EnemyHealth>();
        // A body shot with the AK takes 10 of the soldier's 40 health (the damage theory below
        // starts from the same 40).
        Assert.Equal(10, Hands.ShootAt(health, Hands.Body(soldier)));
        // The field of view is read right after the shot, while its pulse narrows it below 26; 0.1
        // s later it must be back at exactly 26.
        float pumped = Camera.main.fieldOfView;
        Host.Run(0.1f);
        Assert.True(pumped < 26 && Camera.main.fieldOfView == 26, "field of view " + pumped + ", then " + Camera.main.fieldOfView);
        // A head shot takes 20, leaving 40 - 10 - 20 = 10, so the next head shot kills.
        Assert.Equal(20, Hands.ShootAt(health, Hands.Head(soldier)));
        Hands.ShootAt(health, Hands.Head(soldier));
        // Once the kill counts, the label falls from 3 to 2, and the soldier is deactivated, not
        // destroyed.
        Program.WaitFor("the kill to be counted", () => Hands.Label("EnemyCountText").text == "2", 3);
        Assert.False(soldier.gameObject.activeSelf);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job16_HoldFiresMinigunUntilReleaseOrEmpty() {
        StartBattle(1, Hands.NoSoldiers);
        // Shoots the stars a Minigun load costs and spends them; the label then shows 20 rounds.
        Hands.LoadByStars(WeaponType.Minigun);
        Host.Click(Scenes.Find("WeaponButtonMinigun"));
        Text bullets = Hands.Bullets(WeaponType.Minigun);
        Assert.Equal("20", bullets.text);

        // The pointer stays down at the screen centre, so the press turns into auto fire instead
        // of a tap.
        Host.PointerDown(Program.ScreenX(0.5f), Program.ScreenY(0.5f));
        Host.Run(1.1f);
        // Records each frame's field of view while the gun fires; it may only take the values
        // 25.85 (a shot's pulse) and 26.
        HashSet<float> pulse = new HashSet<float>();
        for (int i = 0; i < 12; i++) {
            Host.Step();
            pulse.Add(Camera.main.fieldOfView);
        }
        Host.PointerUp();
        Host.Step();
        Assert.True(pulse.SetEquals(new[] { 25.85f, 26f }) && Camera.main.fieldOfView == 26);
        // The shots fired are 20 minus the label's count.
        int shots = 20 - int.Parse(bullets.text);
        // Auto fire starts after 0.3 s, then a shot each 0.15 s (rounded up to whole frames).
        Assert.InRange(shots, 5, 7);
        // A further second with the pointer up must not fire, so the count stays where it was.
        Host.Run(1);
        Assert.Equal(20 - shots, int.Parse(bullets.text));

        // Holding for five seconds empties the gun; with no rounds left, the switcher falls back
        // to the AK.
        Hands.Hold(5);
        Assert.Equal("0", bullets.text);
        Assert.IsType<AK>(Hands.Selected());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job17_RocketExplodesOnSoldierAndReloads() {
        // Tough gives the player 100000 health, so soldier fire can't end the round while the
        // rocket flies.
        StartBattle(1, Hands.Tough);
        Hands.LoadByStars(WeaponType.RPG);
        Host.Click(Scenes.Find("WeaponButtonRPG"));
        Assert.IsType<RPG>(Hands.Selected());
        EnemySoldier soldier = Hands.WaitReadyEnemy();
        EnemyHealth health = soldier.GetComponent<EnemyHealth>();
        Program.AimAt(Hands.Body(soldier));
        // Two taps in a row, then one second for the rocket and the reload; afterwards the RPG
        // label must read 4 and the soldier's health must be at or below zero.
        Program.Tap();
        Program.Tap();
        Host.Run(1);
        Assert.True(health.GetCurrentHealth() <= 0);
        Assert.Equal("4", Hands.Bullets(WeaponType.RPG).text);
        // Any change from the level's 3 shows that the kill was counted.
        Program.WaitFor("the kill to be counted", () => Hands.Label("EnemyCountText").text != "3", 2);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job18_SwitchWeaponOnlyToOneWithAmmunition() {
        StartBattle(1, Hands.NoSoldiers);
        WeaponSwitcher switcher = Find<WeaponSwitcher>();
        // Without ammunition, the RPG button leaves the AK selected and the RPG model hidden.
        Host.Click(Scenes.Find("WeaponButtonRPG"));
        Assert.IsType<AK>(Hands.Selected());
        Assert.False(switcher.weapons[(int)WeaponType.RPG].gameObject.activeSelf);

        // After a star load, the same button selects the RPG, shows its model and hides the AK's.
        Hands.LoadByStars(WeaponType.RPG);
        Host.Click(Scenes.Find("WeaponButtonRPG"));
        Assert.IsType<RPG>(Hands.Selected());
        Assert.True(switcher.weapons[(int)WeaponType.RPG].gameObject.activeSelf);
        Assert.False(switcher.weapons[(int)WeaponType.AK].gameObject.activeSelf);
        // The selected button shows selectedFrameSprite; choosing another weapon puts its
        // defaultFrameSprite back.
        WeaponButton rpgButton = Scenes.Find("WeaponButtonRPG").GetComponent<WeaponButton>();
        Assert.Same(rpgButton.selectedFrameSprite, rpgButton.frameImage.sprite);
        SpriteRenderer crosshair = Find<CrosshairMovement>().GetComponent<SpriteRenderer>();
        Image gauge = Find<CrosshairMovement>().bulletProgressImage;
        // The crosshair colour and gauge state are captured while the RPG is selected, so one
        // tuple assertion can compare them with the AK's after the switch back.
        var onRPG = (crosshair.color, gauge.enabled, gauge.fillAmount);

        Host.Click(Scenes.Find("WeaponButtonAK"));
        Assert.IsType<AK>(Hands.Selected());
        Assert.Same(rpgButton.defaultFrameSprite, rpgButton.frameImage.sprite);
        // RPG: red crosshair, gauge on and half full. AK: white crosshair, gauge off. The AK's
        // fill amount is not compared.
        Assert.Equal((Color.red, true, 0.5f, Color.white, false), (onRPG.color, onRPG.enabled, onRPG.fillAmount, crosshair.color, gauge.enabled));
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job19_ThreeStarsShotFundOneLoad() {
        StartBattle(1, Hands.NoSoldiers);
        WeaponLoadButton minigunLoad = Scenes.Find("WeaponLoadButtonMinigun").GetComponent<WeaponLoadButton>();
        WeaponLoadButton rpgLoad = Scenes.Find("WeaponLoadButtonRPG").GetComponent<WeaponLoadButton>();
        // Before any star is shot, the load buttons are dimmed.
        Assert.True(minigunLoad.dimmedImage.enabled);
        // After three stars, both load buttons light up, since either weapon can be bought with
        // them.
        Hands.ShootStars(3);
        Assert.False(minigunLoad.dimmedImage.enabled || rpgLoad.dimmedImage.enabled);

        // Spending the stars on the Minigun gives it 20 rounds and dims both buttons again, so the
        // two loads draw on one pool of stars.
        Host.Click(minigunLoad.gameObject);
        Assert.Equal("20", Hands.Bullets(WeaponType.Minigun).text);
        Assert.True(minigunLoad.dimmedImage.enabled && rpgLoad.dimmedImage.enabled);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job20_ZoomShowsScopeHidesButtonsAndZoomsOut() {
        StartBattle(1, () => {
            Hands.NoSoldiers();
            // The overlay is moved to z = 5 before the round, so its drag plane is known.
            Scenes.Find("ZoomScopeOverlay").transform.position = new Vector3(0, 0, 5);
        });
        GameObject zoom = Scenes.Find("ZoomButton");
        ZoomScopeOverlay overlay = Find<CanvasProvider>().GetZoomScopeOverlay();
        // After the zoom's 0.5 s the overlay shows at scale 1, the camera's field of view is 8
        // instead of 26, and the weapon buttons are hidden.
        Host.Click(zoom);
        Host.Run(0.5f);
        Assert.True(overlay.gameObject.activeSelf);
        Assert.Equal(1f, overlay.transform.localScale.x, 2);
        Assert.Equal(8f, Camera.main.fieldOfView, 2);
        Assert.False(Scenes.Find("WeaponButtons").activeSelf);
        // A zoomed drag moves the scope three times as far as the crosshair, in its own plane.
        Hands.Drag(100, 0);
        // Zoomed, 100 pixels move the crosshair 1 unit (half of 2), and the scope 3 units, from x
        // = 0 to x = 3, staying at z = 5.
        Assert.True(Vector3.Distance(new Vector3(3, 0, 5), overlay.transform.position) < 0.01f, "scope at " + overlay.transform.position);

        // Zooming out reverses all three: overlay hidden, field of view 26, buttons shown.
        Host.Click(zoom);
        Host.Run(0.5f);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal(26f, Camera.main.fieldOfView, 2);
        Assert.True(Scenes.Find("WeaponButtons").activeSelf);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void RandomMoverJittersInItsPlane() {
        // The action adds a mover at the origin; half a second later it must have left the origin
        // and kept z = 0.
        StartBattle(1, () => Host.Create("Mover").AddComponent<MoveRandomObject>());
        Transform mover = Find<MoveRandomObject>().transform;
        Host.Run(0.5f);
        Assert.True(mover.position.z == 0 && mover.position != Vector3.zero, "mover at " + mover.position);
    }

    [Fact]
    public void Job21_SoldiersSpawnOnScheduleAndWalkToTheirSpot() {
        // Tough keeps the player alive while the soldiers walk and fire.
        StartBattle(1, Hands.Tough);
        // No soldier may appear in the first 0.9 s, and the first one must appear within the next
        // 1.5 s.
        Host.Run(0.9f);
        Assert.Null(Find<EnemySoldier>());
        EnemySoldier soldier = null;
        Program.WaitFor("a soldier", () => (soldier = Find<EnemySoldier>()) != null, 1.5f);
        // starts[i] and stops[i] pair each spawn point with the spot a soldier walks to, so the
        // index found from the spawn position picks the expected stop.
        Vector3[] starts = { new Vector3(-12, 0, 20), new Vector3(12, 0, 20), new Vector3(0, 0, 30) };
        Vector3[] stops = { new Vector3(-5, 0, 20), new Vector3(5, 0, 20), new Vector3(0, 0, 20) };
        int spot = Array.FindIndex(starts, s => Vector3.Distance(s, soldier.transform.position) < 0.01f);
        Assert.True(spot >= 0, "spawned at " + soldier.transform.position);
        int most = 0;
        Program.WaitFor("the soldier at its spot", () => {
            most = Math.Max(most, UnityEngine.Object.FindObjectsOfType<EnemySoldier>().Length);
            return soldier.IsShootStarted();
        }, 3);
        // The soldier must start shooting within 3 s, standing within 0.1 units of its stop.
        Assert.True(Vector3.Distance(stops[spot], soldier.transform.position) < 0.1f);
        // Three seconds later, one or two soldiers must be on screen.
        Host.Run(3);
        Assert.InRange(UnityEngine.Object.FindObjectsOfType<EnemySoldier>().Length, 1, 2);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job22_SoldierChargesThenFiresAtPlayer() {
        // Only one soldier at a time, so a single EnemyMinigun is auto-firing when the player is
        // first hit.
        StartBattle(1, () => Hands.Spawner().spawnSetting.max_enemy_count_on_screen = 1);
        PlayerHealth health = Find<PlayerHealth>();
        Program.WaitFor("the player hit", () => health.GetRemainHealthRatio() < 100, 15);
        // Single throws unless exactly one gun is auto-firing.
        EnemyMinigun gun = UnityEngine.Object.FindObjectsOfType<EnemyMinigun>().Single(m => m.IsAutoShootStarted());
        Image bar = gun.GetComponentInParent<EnemyProgress>().attackTimeProgressImage;
        // By the time the shot lands, the attack bar has filled to 1 and been hidden, so charging
        // comes before firing.
        Assert.True(bar.fillAmount == 1 && !bar.enabled, "the attack bar ran full before the fire");
        // First hit: 100 - 10 = 90.
        Assert.Equal(90, health.GetRemainHealthRatio());
        // 10 each 0.15 s while it fires.
        Host.Run(0.13f);
        Assert.Equal(90, health.GetRemainHealthRatio());
        // 0.13 + 0.04 = 0.17 s straddles the 0.15 s interval, so exactly one more hit of 10 lands.
        Host.Run(0.04f);
        Assert.Equal(80, health.GetRemainHealthRatio());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Job23_PlayerShotToZeroLosesTheRound() {
        // Default player health and normal spawning: the soldiers' fire must kill the player
        // within 40 s.
        StartBattle();
        StartEndPanel panel = Find<CanvasProvider>().GetStartEndPanel();
        GameEndDisplayController end = panel.gameEndDisplayController;
        Program.WaitFor("the end screen", () => end.failRetryButton.gameObject.activeInHierarchy, 40);
        Assert.Equal(0, Find<PlayerHealth>().GetRemainHealthRatio());
        // gameEndCause is read from the panel by name.
        Assert.Equal(GameController.EndCause.Dead, Program.Get<GameController.EndCause>(panel, "gameEndCause"));
        Assert.Equal("You are dead!", end.endTitleText.text);
        Assert.True(end.failMenuButton.gameObject.activeSelf);
        Assert.False(GameController.instance.isInGame());
        Assert.Equal(0, Host.ErrorCount);
    }

    // ---- The rules.

    [Theory]
    [InlineData(false, false, 10)]
    [InlineData(true, false, 20)]
    [InlineData(false, true, 20)]
    [InlineData(true, true, 40)]
    public void ShotDamageDoublesOnTheHeadAndAgainWhenZoomed(bool head, bool zoomed, int damage) {
        // The four cases start from 40: body 40 - 10 = 30, head or zoomed 40 - 20 = 20, head and
        // zoomed 10 × 2 × 2 = 40, leaving 0.
        StartBattle();
        EnemySoldier soldier = Hands.WaitReadyEnemy();
        EnemyHealth health = soldier.GetComponent<EnemyHealth>();
        Program.AimAt(head ? Hands.Head(soldier) : Hands.Body(soldier));
        if (zoomed) {
            // The zoom is given 0.3 s to take effect before the tap.
            Host.Click(Scenes.Find("ZoomButton"));
            Host.Run(0.3f);
        }
        Program.Tap();
        Assert.Equal(40 - damage, health.GetCurrentHealth());
    }

    [Theory]
    [InlineData(1, false, 1f)]
    [InlineData(2, false, 1.5f)]
    [InlineData(3, false, 2f)]
    [InlineData(4, false, 3f)]
    [InlineData(5, false, 4f)]
    [InlineData(5, true, 2f)]
    public void DragOf100PixelsMovesCrosshairBySpeedFactorHalvedWhenZoomed(int speed, bool zoomed, float units) {
        // The preference is set before StartBattle, so the battle uses it. Zoom halves the move:
        // speed 5 gives 4 units, or 2 zoomed.
        PrefUtil.GetInstance().SetUserDraggingSpeedFactor(speed);
        StartBattle(1, Hands.NoSoldiers);
        if (zoomed) {
            Host.Click(Scenes.Find("ZoomButton"));
            Host.Run(0.3f);
        }
        Transform crosshair = Find<CrosshairMovement>().transform;
        float x = crosshair.position.x;
        Hands.Drag(100, 0);
        Assert.Equal(units, crosshair.position.x - x, 3);
    }

    [Theory]
    [InlineData(0f, 0, 1)]
    [InlineData(0.25f, 15, 1)]
    [InlineData(0f, 25, 0)]
    [InlineData(0.33f, 0, 0)]
    public void PressIsAShotOnlyWhenReleasedWithin300msAndUnder20Pixels(float seconds, float move, int shots) {
        StartBattle(1, Hands.NoSoldiers);
        // Arming the Minigun with 20 rounds makes each shot show on its label.
        Hands.Arm(WeaponType.Minigun, 20);
        Transform crosshair = Find<CrosshairMovement>().transform;
        Vector3 aim = crosshair.position;
        // Press, move, wait, release. A still tap shoots; 15 px within 0.25 s shoots; 25 px at
        // once doesn't; a 0.33 s hold with no move doesn't.
        Host.PointerDown(Program.ScreenX(0.5f), Program.ScreenY(0.5f));
        Host.Step();
        Host.PointerMove(Program.ScreenX(0.5f) + move, Program.ScreenY(0.5f));
        Host.Run(seconds);
        Host.PointerUp();
        // Two frames let the release be handled before the label is read.
        Host.Step(2);
        Assert.Equal(20 - shots, int.Parse(Hands.Bullets(WeaponType.Minigun).text));
        // A tap undoes its small drag; a drag keeps it.
        Assert.Equal(shots == 1 ? aim.x : aim.x + move / 50, crosshair.position.x, 3);
    }

    [Fact]
    public void PressOnBattleButtonNeitherShootsNorAims() {
        StartBattle(1, Hands.NoSoldiers);
        Hands.Arm(WeaponType.Minigun, 20);
        // The button gets its pointer down and up straight through its handler interfaces, while
        // the drags in between go through Host.
        IPointerDownHandler button = Scenes.Find("WeaponButtonMinigun").GetComponent<WeaponButton>();
        Vector3 aim = Find<CrosshairMovement>().transform.position;
        button.OnPointerDown(new PointerEventData());
        // Drags made while the button is held neither shoot nor move the crosshair.
        Hands.Drag(0, 0);
        Hands.Drag(100, 0);
        ((IPointerUpHandler)button).OnPointerUp(new PointerEventData());
        Host.Step();
        Assert.Equal("20", Hands.Bullets(WeaponType.Minigun).text);
        Assert.Equal(aim, Find<CrosshairMovement>().transform.position);
        // Once the button is up, a tap fires again: 20 becomes 19.
        Program.Tap();
        Assert.Equal("19", Hands.Bullets(WeaponType.Minigun).text);
    }

    [Fact]
    public void ZoomAtNightTintsSoldiersInfraredUntilZoomOut() {
        StartBattle(1, () => {
            // Night mode is on, and the soldier prefab's normal look gets a mesh renderer and a
            // FlashRenderer with an empty list, so its material can be read.
            Scenes.Find("GameController").GetComponent<GameController>().isNightMode = true;
            GameObject look = Hands.Spawner().spawnPrefab.GetComponent<EnemySoldier>().normalAppearance.gameObject;
            look.AddComponent<MeshRenderer>();
            look.AddComponent<FlashRenderer>().meshRenderers = new List<MeshRenderer>();
        });
        EnemySoldier soldier = Hands.WaitReadyEnemy();
        Material skin = soldier.normalAppearance.GetComponent<MeshRenderer>().materials[0];
        // The emission colour expected while zoomed at night.
        Color infrared = new Color(0, 0.72f, 0.1f);
        Program.AimAt(Hands.Body(soldier));
        Host.Click(Scenes.Find("ZoomButton"));
        // One frame after zooming in, the tint must be applied.
        Host.Step();
        Assert.Equal(infrared, skin.GetColor("_EmissionColor"));
        // A hit's flash doesn't cover the infrared tint.
        Program.Tap();
        // A zoomed body shot does 10 × 2 = 20, leaving 20 of 40.
        Assert.Equal(20, soldier.GetComponent<EnemyHealth>().GetCurrentHealth());
        Assert.Equal(infrared, skin.GetColor("_EmissionColor"));
        // One frame after zooming out, the emission colour must differ from the tint.
        Host.Click(Scenes.Find("ZoomButton"));
        Host.Step();
        Assert.NotEqual(infrared, skin.GetColor("_EmissionColor"));
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void SoldierOnHidePointVanishesWithoutCountingAKill() {
        StartBattle(1, () => {
            // A path with one waypoint at (-5, 0, 20), marked hide, is given to every spawn info,
            // so each soldier walks there and hides.
            EnemyWayPointHolder path = Scenes.Path("HidePath", new Vector3(-5, 0, 20));
            path.GetComponentInChildren<EnemyWayPoint>().hide = true;
            foreach (EnemySpawnInfo info in Hands.Spawner().spawnInfos) {
                info.movePathList = new[] { path };
            }
        });
        EnemySoldier soldier = null;
        Program.WaitFor("a soldier", () => (soldier = Find<EnemySoldier>()) != null, 3);
        // The soldier deactivates without having started to shoot, and the count stays at 3, so
        // hiding is not a kill.
        Program.WaitFor("the soldier to hide", () => !soldier.gameObject.activeSelf, 3);
        Assert.False(soldier.IsShootStarted());
        Assert.Equal("3", Hands.Label("EnemyCountText").text);
        // The spawner then sends another soldier.
        Program.WaitFor("another soldier", () => Find<EnemySoldier>() != null, 3);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Theory]
    [InlineData("parachute")]
    [InlineData("crouch")]
    public void SoldierReachesItsSpotByParachuteOrCrouchesThereBetweenRounds(string move) {
        StartBattle(1, () => {
            Hands.Tough();
            // One soldier at a time. The parachute case adds parachutes (20 as passed); the crouch
            // case marks the waypoint on each first path as crouchable.
            Hands.Spawner().spawnSetting.max_enemy_count_on_screen = 1;
            if (move == "parachute") {
                Scenes.AddParachutes(20);
            } else {
                foreach (EnemySpawnInfo info in Hands.Spawner().spawnInfos) {
                    info.movePathList[0].GetComponentInChildren<EnemyWayPoint>().crouchable = true;
                }
            }
        });
        EnemySoldier soldier = null;
        Program.WaitFor("a soldier", () => (soldier = Find<EnemySoldier>()) != null, 3);
        // The spot is the first waypoint of the soldier's first path.
        Vector3 spot = soldier.GetRespawnInfo().spawnInfo.movePathList[0].wayPoints[0].transform.position;
        if (move == "parachute") {
            // Within half a second of spawning, the soldier must hang under a canopy above y = 10.
            Program.WaitFor("the soldier to hang under its canopy", () => soldier.HasParachute(), 0.5f);
            Assert.True(soldier.transform.position.y > 10, "in the air at " + soldier.transform.position);
        }
        Program.WaitFor("the soldier at its spot", () => soldier.IsShootStarted(), 10);
        Assert.True(Vector3.Distance(spot, soldier.transform.position) < 0.1f, "shoots from " + soldier.transform.position);
        if (move == "crouch") {
            // The soldier crouches after its fire (within 15 s), then within 3.1 s stands,
            // restarts its attack progress and stays on its spot.
            Program.WaitFor("the soldier to crouch after its fire", () => Program.Get<bool>(soldier, "crouched"), 15);
            Program.WaitFor("the soldier to stand and charge again", () => !Program.Get<bool>(soldier, "crouched"), 3.1f);
            Assert.True(Program.Get<bool>(soldier.GetComponent<EnemyProgress>(), "progressStarted"));
            Assert.True(soldier.gameObject.activeSelf && Vector3.Distance(spot, soldier.transform.position) < 0.1f);
        }
        Assert.Equal(0, Host.ErrorCount);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EnemyRocketAndGrenadeHitPlayerForFifty(bool rocket) {
        StartBattle(1, () => {
            // The spawner is limited to one soldier, with only RPG soldiers or only grenade
            // soldiers.
            Hands.Spawner().spawnSetting.max_enemy_count_on_screen = 1;
            Hands.Spawner().onlyRpgSoldier = rocket;
            Hands.Spawner().onlyGrenadeSoldier = !rocket;
        });
        PlayerHealth health = Find<PlayerHealth>();
        Program.WaitFor("the player hit", () => health.GetRemainHealthRatio() < 100, 15);
        // One hit: 100 - 50 = 50.
        Assert.Equal(50, health.GetRemainHealthRatio());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void PlayerTakesHitsOnlyInTheRoundAndDiesOnce() {
        Host.LoadScene(LevelUtil.GetLevelName(1));
        Player player = Find<Player>();
        PlayerHealth health = Find<PlayerHealth>();
        // The scene is loaded but the round hasn't started, so a hit of 30 leaves health at 100.
        player.CheckHitOrHidden(30, false, false);
        Assert.Equal(100, health.GetRemainHealthRatio());

        // StartBattle reloads the scene, so the player, the health and the shake are looked up
        // again.
        StartBattle(1, Hands.NoSoldiers);
        player = Find<Player>();
        health = Find<PlayerHealth>();
        CameraShake shake = Find<CameraShake>();
        // 30 damage: 100 becomes 70, with a shake of 0.4 for these two flags.
        player.CheckHitOrHidden(30, true, true);
        Assert.Equal(70, health.GetRemainHealthRatio());
        Assert.Equal(0.4f, Program.Get<float>(shake, "currentShakeAmount"), 3);
        // 69 more leaves 70 - 69 = 1; with the third flag false the shake is 0.2, and the player
        // is still alive.
        player.CheckHitOrHidden(69, true, false);
        Assert.Equal(0.2f, Program.Get<float>(shake, "currentShakeAmount"), 3);
        Assert.False(player.IsDead());
        // 5 more takes health below zero: the ratio reads 0, the player is dead and the round is
        // over.
        player.CheckHitOrHidden(5, false, false);
        Assert.True(player.IsDead());
        Assert.Equal(0, health.GetRemainHealthRatio());
        Assert.False(GameController.instance.isInGame());
        // Another hit on the dead player must not log a second LevelFail analytics event.
        player.CheckHitOrHidden(5, false, false);
        Assert.Single(Host.AnalyticsEvents, e => e.Key == "LevelFail");

        GameEndDisplayController end = Find<CanvasProvider>().GetStartEndPanel().gameEndDisplayController;
        Program.WaitFor("Retry", () => end.failRetryButton.gameObject.activeInHierarchy, 5);
        // Retry brings the player back alive at 100.
        Host.Click(end.failRetryButton.gameObject);
        Host.Run(0.5f);
        Assert.False(player.IsDead());
        Assert.Equal(100, health.GetRemainHealthRatio());
        Assert.Equal(0, Host.ErrorCount);
    }
}

/// <summary>The player's hands and scene tweaks shared by the battle test classes.</summary>
internal static class Hands {
    public static EnemySoldierSpawner Spawner() {
        // Looks the spawner up by object name on each call, so it works in whichever scene is
        // loaded.
        return Scenes.Find("EnemySoldierSpawner").GetComponent<EnemySoldierSpawner>();
    }

    public static void NoSoldiers() {
        // Used as a StartBattle action, so the spawner creates no soldiers.
        Spawner().disableSpawn = true;
    }

    /// <summary>A player who survives long plays.</summary>
    public static void Tough() {
        // Set on the Player object and, like NoSoldiers, passed to StartBattle as its scene
        // action.
        Scenes.Find("Player").GetComponent<PlayerHealth>().maxHealth = 100000;
    }

    /// <summary>Gives the weapon ammunition (as a star load does) and selects it with its button.</summary>
    public static void Arm(WeaponType type, int bullets) {
        // Adds rounds through the switcher without spending stars, then checks that the button
        // really selected the weapon.
        UnityEngine.Object.FindObjectOfType<WeaponSwitcher>().LoadMoreBullet(type, bullets);
        Host.Click(Scenes.Find("WeaponButton" + type));
        Assert.Equal(type, Selected().GetWeaponType());
    }

    public static Text Label(string tag) {
        // Labels are found by tag, such as "TimerText" or "EnemyCountText".
        return GameObject.FindGameObjectWithTag(tag).GetComponent<Text>();
    }

    public static Text Bullets(WeaponType type) {
        // The object name is "RemainBullets" plus the weapon type, such as RemainBulletsMinigun.
        return Scenes.Find("RemainBullets" + type).GetComponent<Text>();
    }

    public static Weapon Selected() {
        return UnityEngine.Object.FindObjectOfType<WeaponSwitcher>().GetSelectedWeapon();
    }

    /// <summary>A soldier that reached its spot and is still charging its first attack (it stays a while).</summary>
    public static EnemySoldier WaitReadyEnemy() {
        EnemySoldier soldier = null;
        // Reads EnemyProgress's progressStarted by name and takes the first soldier that
        // qualifies, waiting up to 15 s.
        Program.WaitFor("a soldier charging at its spot", () => (soldier = UnityEngine.Object.FindObjectsOfType<EnemySoldier>()
            .FirstOrDefault(s => s.IsShootStarted() && Program.Get<bool>(s.GetComponent<EnemyProgress>(), "progressStarted"))) != null, 15);
        return soldier;
    }

    public static Vector3 Body(EnemySoldier soldier) {
        // The body point is 0.8 units above the soldier's origin.
        return soldier.transform.position + new Vector3(0, 0.8f, 0);
    }

    public static Vector3 Head(EnemySoldier soldier) {
        return soldier.GetComponentInChildren<EnemySoldierHead>().transform.position;
    }

    /// <summary>Aims at the point and taps; the damage the health took.</summary>
    public static int ShootAt(EnemyHealth health, Vector3 point) {
        int before = health.GetCurrentHealth();
        Program.AimAt(point);
        Program.Tap();
        // 40 before and 30 after returns 10.
        return before - health.GetCurrentHealth();
    }

    /// <summary>A drag from the screen centre by (dx, dy) px over 12 frames.</summary>
    public static void Drag(float dx, float dy) {
        // The drag starts at the screen centre: one frame after the press, then twelve equal moves
        // (for dx = 100: +8.33, +16.67, up to +100 px), then one frame after the release.
        float x = Program.ScreenX(0.5f), y = Program.ScreenY(0.5f);
        Host.PointerDown(x, y);
        Host.Step();
        for (int i = 1; i <= 12; i++) {
            Host.PointerMove(x + dx * i / 12, y + dy * i / 12);
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
    }

    public static void Hold(float seconds) {
        Host.PointerDown(Program.ScreenX(0.5f), Program.ScreenY(0.5f));
        // Host.Run keeps the pointer down for the whole time.
        Host.Run(seconds);
        Host.PointerUp();
        Host.Step();
    }

    /// <summary>Shoots stars as they appear until count of them were hit.</summary>
    public static void ShootStars(int count) {
        StarPickupAction stars = UnityEngine.Object.FindObjectOfType<StarPickupAction>();
        // The target is absolute: with 2 stars already, a count of 3 stops at 5.
        int target = Program.Get<int>(stars, "starPoint") + count;
        // Allows three taps per star (9 for 3) before failing with "stars missed".
        for (int tries = 0; Program.Get<int>(stars, "starPoint") < target; tries++) {
            Assert.True(tries < count * 3, "stars missed");
            PickupItem star = null;
            // A star whose spinParticle is active is taken as one to shoot; waits up to 5 s for
            // it.
            Program.WaitFor("a star", () => (star = UnityEngine.Object.FindObjectsOfType<PickupItem>()
                .FirstOrDefault(p => p.spinParticle.activeSelf)) != null, 5);
            Program.AimAt(star.transform.position);
            Program.Tap();
        }
    }

    /// <summary>Shoots three stars and presses the weapon's load button.</summary>
    public static void LoadByStars(WeaponType type) {
        // The star count comes from WeaponLogic for the given weapon.
        ShootStars(WeaponLogic.GetStarCountForLoad(type));
        Host.Click(Scenes.Find("WeaponLoadButton" + type));
    }
}
