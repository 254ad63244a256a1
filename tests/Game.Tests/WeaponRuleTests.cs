/*
 * Checks the weapon rules by playing level 1. Each test passes StartBattle a setup action, most
 * often Hands.NoSoldiers. It then arms weapons with Hands.Arm, fires with Program.Tap and moves
 * time with Host.Run. Results are read from the bullet labels, Hands.Selected and the objects in
 * the scene. The Host.Run lengths are picked to fall between the game's timed events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the weapon jobs rest on: which weapon can be chosen, the ammunition at a round start,
/// the fall back to the AK, the RPG's reload, the rocket's area damage and the star cost of a load.
/// </summary>
public class WeaponRuleTests : GameTest {

    [Fact]
    public void EmptyWeaponCannotBeChosenAndNextRoundStartsWithAkOnly() {
        // Clicking the empty RPG leaves the AK selected; only then are the RPG and minigun armed.
        StartBattle(1, Hands.NoSoldiers);
        Host.Click(Scenes.Find("WeaponButtonRPG"));
        Assert.IsType<AK>(Hands.Selected());
        Hands.Arm(WeaponType.RPG, 5);
        Hands.Arm(WeaponType.Minigun, 20);

        // The call with 100 leads to the fail panel, whose Retry button the test waits for.
        Find<Player>().CheckHitOrHidden(100, false, false);
        GameEndDisplayController end = Find<CanvasProvider>().GetStartEndPanel().gameEndDisplayController;
        Program.WaitFor("Retry", () => end.failRetryButton.gameObject.activeInHierarchy, 5);
        Host.Click(end.failRetryButton.gameObject);
        GameStartDisplayController ready = Find<GameStartDisplayController>();
        Program.WaitFor("the Start button", () => ready.startButton.gameObject.activeInHierarchy, 6);
        Host.Click(ready.startButton.gameObject);
        Program.WaitFor("the round to start", () => GameController.instance.isInGame(), 3);

        // After the retry, both weapons show 0 and clicking either keeps the AK, so the ammunition
        // did not carry over.
        Assert.IsType<AK>(Hands.Selected());
        foreach (WeaponType type in new[] { WeaponType.Minigun, WeaponType.RPG }) {
            Assert.Equal("0", Hands.Bullets(type).text);
            Host.Click(Scenes.Find("WeaponButton" + type));
            Assert.IsType<AK>(Hands.Selected());
        }
        Assert.Equal(0, Host.ErrorCount);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(WeaponType.Minigun)]
    [InlineData(WeaponType.RPG)]
    public void LastRocketFallsBackToAkUnlessPlayerChoseAnotherWeapon(WeaponType? chosen) {
        StartBattle(1, Hands.NoSoldiers);
        Hands.Arm(WeaponType.Minigun, 20);
        // One rocket, so the first tap empties the RPG.
        Hands.Arm(WeaponType.RPG, 1);
        Program.Tap();
        // The rocket leaves 0.3 s after the tap; the empty report comes 0.2 s later.
        Host.Run(0.32f);
        if (chosen != null) {
            // The empty RPG chosen again stays in hand until the fall back.
            Host.Click(Scenes.Find("WeaponButton" + chosen));
            Assert.True(Hands.Selected().gameObject.activeSelf);
        }
        Host.Run(1);
        Assert.Equal("0", Hands.Bullets(WeaponType.RPG).text);
        // With no choice or the RPG chosen, the weapon falls back to the AK. A chosen minigun is
        // kept.
        Assert.Equal(chosen == WeaponType.Minigun ? WeaponType.Minigun : WeaponType.AK, Hands.Selected().GetWeaponType());
    }

    [Fact]
    public void RocketThatHitsNothingHidesFiveSecondsAfterEachLaunch() {
        StartBattle(1, Hands.NoSoldiers);
        Hands.Arm(WeaponType.RPG, 5);
        // Each launch checks the rocket still exists at 5 s and is gone by 5.5 s. The second
        // launch shows the timer restarts per rocket.
        for (int shot = 0; shot < 2; shot++) {
            Program.Tap();
            Host.Run(5);
            Assert.NotNull(Find<RocketHead>());
            Host.Run(0.5f);
            Assert.Null(Find<RocketHead>());
        }
    }

    [Fact]
    public void RpgIgnoresTapsForOneAndAHalfSecondsAfterAShot() {
        // Tap at 0: the count is 4 by 0.5. A tap at 0.9 is ignored, and the count is still 4 at
        // 1.5. A tap at 1.5 is accepted, and the count is 3 at 2.0.
        StartBattle(1, Hands.NoSoldiers);
        Hands.Arm(WeaponType.RPG, 5);
        Program.Tap();
        Host.Run(0.5f);
        Assert.Equal("4", Hands.Bullets(WeaponType.RPG).text);
        Host.Run(0.4f);
        Program.Tap();
        Host.Run(0.6f);
        Assert.Equal("4", Hands.Bullets(WeaponType.RPG).text);
        Program.Tap();
        Host.Run(0.5f);
        Assert.Equal("3", Hands.Bullets(WeaponType.RPG).text);
    }

    [Fact]
    public void RocketDamagesEverySoldierWithinEightUnitsOfItsBlast() {
        // Spot 1 is 5 units from spot 0 and spot 2 is 10 units away.
        Vector3[] spots = { new Vector3(0, 0, 20), new Vector3(5, 0, 20), new Vector3(-10, 0, 20) };
        StartBattle(1, () => {
            Hands.Tough();
            EnemySoldierSpawner spawner = Hands.Spawner();
            // At most 3 soldiers on screen, with each spawn info placed at its spot and given a
            // path ending there.
            Scenes.Find("EnemySoldierManager").GetComponent<EnemySoldierManager>().missionEnemyCount = 5;
            spawner.spawnSetting.max_enemy_count_on_screen = 3;
            for (int i = 0; i < spots.Length; i++) {
                spawner.spawnInfos[i].transform.position = spots[i];
                spawner.spawnInfos[i].movePathList = new[] { Scenes.Path("Spot" + i, spots[i]) };
            }
        });
        EnemyHealth[] soldiers = new EnemyHealth[spots.Length];
        Program.WaitFor("three soldiers at their spots", () => UnityEngine.Object.FindObjectsOfType<EnemySoldier>()
            .Count(s => s.IsShootStarted()) == 3, 5);
        foreach (EnemySoldier soldier in UnityEngine.Object.FindObjectsOfType<EnemySoldier>()) {
            // Each soldier is matched to the spot within 0.2 units of it, so soldiers[i] stands at
            // spots[i].
            soldiers[System.Array.FindIndex(spots, p => Vector3.Distance(p, soldier.transform.position) < 0.2f)] =
                soldier.GetComponent<EnemyHealth>();
        }
        Hands.Arm(WeaponType.RPG, 5);
        // Aims 0.8 above the soldier at spot 0.
        Program.AimAt(spots[0] + new Vector3(0, 0.8f, 0));
        Program.Tap();
        Host.Run(1);
        Assert.True(soldiers[0].GetCurrentHealth() <= 0, "the soldier struck");
        Assert.True(soldiers[1].GetCurrentHealth() <= 0, "the soldier 5 units away");
        // The soldier 10 units away keeps 40 health.
        Assert.Equal(40, soldiers[2].GetCurrentHealth());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void LoadNeedsThreeStarsAndStopsAtTheWeaponsMaximum() {
        StartBattle(1, Hands.NoSoldiers);
        GameObject load = Scenes.Find("WeaponLoadButtonMinigun");
        // Two stars are too few for a load. The third makes three, loading 20 minigun bullets.
        Hands.ShootStars(2);
        Host.Click(load);
        Assert.Equal("0", Hands.Bullets(WeaponType.Minigun).text);
        Hands.ShootStars(1);
        Host.Click(load);
        Assert.Equal("20", Hands.Bullets(WeaponType.Minigun).text);
        Hands.ShootStars(6);
        Host.Click(load);
        Assert.Equal("40", Hands.Bullets(WeaponType.Minigun).text);

        // At the maximum (40) a load is refused and the stars left stay for the RPG.
        Host.Click(load);
        Assert.Equal("40", Hands.Bullets(WeaponType.Minigun).text);
        Host.Click(Scenes.Find("WeaponLoadButtonRPG"));
        Assert.Equal("5", Hands.Bullets(WeaponType.RPG).text);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void StarsStopAppearingAtSixUntilSomeAreSpent() {
        StartBattle(1, Hands.NoSoldiers);
        // Once six stars are held, no pickup spins, even after 4 s. Spending 3 on the RPG is
        // followed by shooting one more star.
        Hands.ShootStars(6);
        Host.Run(4);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PickupItem>(), p => p.spinParticle.activeSelf);
        Host.Click(Scenes.Find("WeaponLoadButtonRPG"));
        Assert.Equal("5", Hands.Bullets(WeaponType.RPG).text);
        Hands.ShootStars(1);
    }

    [Fact]
    public void MoreStarsAllowedThanSpotsFillEverySpot() {
        StartBattle(1, () => {
            Hands.NoSoldiers();
            // Allowing 4 pickups with only 3 spots still gives exactly 3 spinning after 3 s,
            // without errors.
            Scenes.Find("StarPickups").GetComponent<PickupManager>().maxCountOnScreen = 4;
        });
        Host.Run(3);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<PickupItem>().Count(p => p.spinParticle.activeSelf));
        Assert.Equal(0, Host.ErrorCount);
    }
}
