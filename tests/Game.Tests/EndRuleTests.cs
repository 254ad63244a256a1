/*
 * Drives level 1 battles to check how a round ends: the timer's red warning and the win, the end
 * screen's bonus sums and saved coins, revival after death or time-out, and which end cause
 * actually closes the round. Each test starts through GameTest.StartBattle, often with a scene
 * hook that calls Play.Tough or adds civilians, bosses or a tank. It then drives play with the
 * Play helpers and waits with Program.WaitFor under time limits. Revive is the shared step that
 * presses the end screen's revive button and waits for play to resume, and many tests finish by
 * checking Host.ErrorCount is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 30-32 (timer and win, end screen, revival) and the rules of how a round ends.</summary>
public class EndRuleTests : GameTest {
    /// <summary>
    /// Looked up by tag on every call; TimeUp_ calls it again after the revival instead of keeping
    /// an earlier result.
    /// </summary>
    private static Text Timer() {
        return GameObject.FindGameObjectWithTag("TimerText").GetComponent<Text>();
    }

    /// <summary>
    /// FindObjectsOfType without includeInactive returns only active objects, so pooled or hidden
    /// soldiers are not counted; Job32 relies on this to see the count drop to zero at death and
    /// come back on revival.
    /// </summary>
    private static int ActiveSoldiers() {
        return UnityEngine.Object.FindObjectsOfType<EnemySoldier>().Length;
    }

    /// <summary>Waits for the revive button, presses it, and waits for the round to go on.</summary>
    private static void Revive(GameController game) {
        // The button is taken before the wait, so the condition polls that same button; it must
        // appear within 5 s, and play must resume within 8 s of the click.
        Button revive = Play.EndScreen().failReviveButton;
        Program.WaitFor("the revive button", () => revive.gameObject.activeInHierarchy, 5);
        Host.Click(revive.gameObject);
        Program.WaitFor("the round to resume", () => game.isInGame(), 8);
    }

    [Fact]
    public void Job30_TimerTurnsRedAt30sAndKillingEveryEnemyWinsAndUnlocksTheNextLevel() {
        GameController game = StartBattle(1, () => Play.Tough(100000));
        Text timer = Timer();
        // Waits up to 90 s of play for the clock to reach 31 s; the label must not be red yet at
        // that point.
        Program.WaitFor("31 s left", () => game.GetRemainTime() <= 31, 90);
        Assert.NotEqual(Color.red, timer.color);
        // The label must turn red within 2 s, with the remaining time then between 29 and 30 s,
        // which pins the switch to the 30 s mark.
        Program.WaitFor("the label to turn red", () => timer.color == Color.red, 2);
        Assert.InRange(game.GetRemainTime(), 29f, 30f);
        // Killing exactly MissionEnemyCount soldiers must end the round as a Win titled Mission
        // Complete!.
        for (int i = 0; i < Scenes.MissionEnemyCount; i++) {
            Play.Kill();
        }
        Assert.Equal(GameController.EndCause.Win, Play.WaitEnd("Mission Complete!"));
        Assert.Equal(0, Host.ErrorCount);
        // Reset(true) keeps saved data, so the checks below read what the win saved: level 2
        // unlocked and made the current level.
        Host.Reset(true);
        Assert.True(PrefUtil.GetInstance().IsUnlockedLevel(2), "level 2 unlocked and saved");
        Assert.Equal(2, PrefUtil.GetInstance().GetCurrentLevel());
    }

    [Fact]
    public void Job31_EndScreenCountsBonusesIntoSavedStarCoinsAndNextOpensTheNextLevel() {
        Play.StartGameWithAdReady();
        // Coins start at 100, so the shown and saved total must be 100 plus the two bonuses.
        PrefUtil.GetInstance().SetTotalPoint(100);
        GameController game = StartBattle(1, () => Play.Tough(200));
        for (int i = 0; i < Scenes.MissionEnemyCount; i++) {
            Play.Kill();
        }
        GameEndDisplayController end = Play.EndScreen();
        Text total = end.totalPoint.pointText;
        // Stays 0 until the total label first shows a value above 100; it records that first value
        // while the wait runs until the Next button appears.
        int firstAbove = 0;
        Program.WaitFor("the end screen's buttons", () => {
            if (firstAbove == 0 && total.gameObject.activeInHierarchy && int.Parse(total.text) > 100) {
                firstAbove = int.Parse(total.text);
            }
            return end.completeNextButton.gameObject.activeInHierarchy;
        }, 10);
        int remain = (int)game.GetRemainTime(), health = Find<PlayerHealth>().GetRemainHealthRatio();
        // Each bonus is 20% of its source, truncated: 95.7 s left gives (int)19.14 = 19, and 100%
        // health gives 20.
        int timeBonus = (int)(game.GetRemainTime() * 0.2f), lifeBonus = (int)(health * 0.2f);
        // The time record is minutes:seconds with two-digit seconds, e.g. 95 s shows as 1:35.
        Assert.Equal(remain / 60 + ":" + (remain % 60).ToString("00"), end.timePoint.recordText.text);
        Assert.Equal(timeBonus.ToString(), end.timePoint.pointText.text);
        Assert.Equal(health + "%", end.lifePoint.recordText.text);
        Assert.Equal(lifeBonus.ToString(), end.lifePoint.pointText.text);
        Assert.Equal((100 + timeBonus + lifeBonus).ToString(), total.text);
        // The first value above 100 must be below the final total, e.g. 101 to 138 for bonuses of
        // 19 and 20, so the total counts up rather than jumping to its end value.
        Assert.InRange(firstAbove, 101, 99 + timeBonus + lifeBonus);
        Assert.True(end.completeRetryButton.gameObject.activeSelf && end.completeMenuButton.gameObject.activeSelf);
        // Next must load level 2's scene, and after a data-keeping reset the saved coins equal the
        // shown total.
        Host.Click(end.completeNextButton.gameObject);
        Program.WaitScene(LevelUtil.GetLevelName(2), 5);
        Assert.Equal(0, Host.ErrorCount);
        Host.Reset(true);
        Assert.Equal(100 + timeBonus + lifeBonus, PrefUtil.GetInstance().GetTotalPoint());
    }

    [Fact]
    public void Job32_RevivalAfterAnAdResumesTheRoundWithTheSoldiersOnScreen() {
        Play.StartGameWithAdReady();
        GameController game = StartBattle(1);
        PlayerHealth player = Find<PlayerHealth>();
        int onScreen = 0;
        float remain = 0;
        // Each poll while play is on snapshots the soldier count and remaining time, so the kept
        // values are the last ones before the death.
        Program.WaitFor("the player's death", () => {
            if (game.isInGame()) {
                onScreen = ActiveSoldiers();
                remain = game.GetRemainTime();
            }
            return player.IsDead();
        }, 30);
        Assert.Equal(GameController.EndCause.Dead, Play.WaitEnd("You are dead!"));
        // At death no soldier is left active; after revival the same count must return.
        Assert.Equal(0, ActiveSoldiers());
        Revive(game);
        Assert.True(onScreen > 0);
        Assert.Equal(onScreen, ActiveSoldiers());
        Assert.Equal(100, player.GetRemainHealthRatio());
        // The clock may be at most 0.1 s below its last in-game value, so it did not run on while
        // the end screen was up, and health must be back to 100.
        Assert.InRange(game.GetRemainTime(), remain - 0.1f, remain);
        Assert.False(Play.EndScreen().gameObject.activeInHierarchy);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Theory]
    [InlineData(GameController.EndCause.Dead, GameController.EndCause.CivilianKilled, "You are dead!")]
    [InlineData(GameController.EndCause.CivilianKilled, GameController.EndCause.TimeOut, "Never kill a civilian")]
    [InlineData(GameController.EndCause.TimeOut, GameController.EndCause.Win, "Time Out!")]
    [InlineData(GameController.EndCause.Win, GameController.EndCause.Dead, "Mission Complete!")]
    public void EndGame_OnlyThePendingCauseEndsTheRound(GameController.EndCause pending, GameController.EndCause other, string title) {
        GameController game = StartBattle(1, () => Play.Tough());
        // After WillBeEndGame(pending), EndGame with a different cause must leave the round
        // running even after a second of play; only EndGame(pending) ends it, and isInGame turns
        // false at once, before any frame runs.
        game.WillBeEndGame(pending);
        game.EndGame(other);
        Host.Run(1);
        Assert.True(game.isInGame(), "another cause is ignored");
        game.EndGame(pending);
        Assert.False(game.isInGame());
        Assert.Equal(pending, Play.WaitEnd(title));
    }

    [Fact]
    public void CivilianHitBeforeTheLastKill_NoWinAndTheNextLevelStaysLocked() {
        // Adds a civilian at (-2, 0, 14) to the battle scene.
        GameController game = StartBattle(1, () => {
            Play.Tough();
            Scenes.AddCivilians(new Vector3(-2, 0, 14));
        });
        // Starts at 1, leaving one soldier alive to be killed after the civilian is hit.
        for (int i = 1; i < Scenes.MissionEnemyCount; i++) {
            Play.Kill();
        }
        Civilian civilian = null;
        // The condition both assigns civilian and waits for Play.Ready(false) to offer a soldier.
        Program.WaitFor("a civilian and a soldier in position", () => (civilian = Find<Civilian>()) != null && Play.Ready(false) != null, 30);
        // Shoots one unit above the civilian's position, then kills the last soldier straight
        // away.
        Play.Shoot(civilian.transform.position + Vector3.up);
        Play.Kill();
        Text enemyCount = GameObject.FindGameObjectWithTag("EnemyCountText").GetComponent<Text>();
        // The counter reaching 0 while play is still on shows the civilian's end was pending; the
        // round must still end as CivilianKilled, and level 2 stays locked.
        Program.WaitFor("the last kill to be counted", () => enemyCount.text == "0", 1.5f);
        Assert.True(game.isInGame(), "the kill came before the civilian's end");
        Assert.Equal(GameController.EndCause.CivilianKilled, Play.WaitEnd("Never kill a civilian"));
        Assert.False(PrefUtil.GetInstance().IsUnlockedLevel(2));
    }

    [Fact]
    public void TimeUp_LosesTheRoundAndARevivalGivesThirtySeconds() {
        Play.StartGameWithAdReady();
        GameController game = StartBattle(1, () => Play.Tough(100000));
        // Waits up to 125 s for the clock to end the round on its own; the label must then read
        // 0:00.
        Program.WaitFor("the time to run out", () => !game.isInGame(), 125);
        Assert.Equal("0:00", Timer().text);
        Assert.Equal(GameController.EndCause.TimeOut, Play.WaitEnd("Time Out!"));
        Assert.False(PrefUtil.GetInstance().IsUnlockedLevel(2));
        Revive(game);
        // A revival after time-out gives 30 s, with 0.1 s of slack for frames passed; 30 s is at
        // the red threshold checked in Job30, so the label must stay red.
        Assert.InRange(game.GetRemainTime(), 29.9f, 30f);
        // The label refreshes once a second: it shows the new time within a second.
        Program.WaitFor("the label to show the new time", () => Timer().text.StartsWith("0:2"), 1.1f);
        Assert.Equal(Color.red, Timer().color);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void BossAfterAnInactivePoolEntry_IsSavedAndRestoredOnceOnRevival() {
        Play.StartGameWithAdReady();
        GameController game = StartBattle(1, () => {
            Play.Tough(100000);
            Scenes.AddDroidBoss(2);
        });
        // The first boss is killed and must go inactive within 3 s, leaving it as an inactive
        // entry ahead of the second.
        EnemySoldier first = Play.Kill(true);
        Program.WaitFor("the first boss to go", () => !first.gameObject.activeSelf, 3);
        EnemySoldier second = null;
        // The second boss counts as ready once Play.Ready(true) returns it and its first bullet
        // collider is enabled.
        Program.WaitFor("the second boss in position", () => (second = Play.Ready(true)) != null && second.bulletColliders[0].enabled, 30);
        Play.Shoot(second.GetComponentInChildren<EnemySoldierHead>().transform.position);
        int health = second.GetComponent<EnemyHealth>().GetCurrentHealth();
        // One head shot must leave it at 380 health, the value that revival must restore.
        Assert.Equal(380, health);
        Program.WaitFor("the time to run out", () => !game.isInGame(), 125);
        Play.WaitEnd("Time Out!");
        // At time-out no droid is active; after revival and 2 s of play exactly one returns with
        // the same health, so the saved boss is restored once.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyDroid>());
        Revive(game);
        Host.Run(2);
        EnemyDroid[] bosses = UnityEngine.Object.FindObjectsOfType<EnemyDroid>();
        Assert.Single(bosses);
        Assert.Equal(health, bosses[0].GetComponent<EnemyHealth>().GetCurrentHealth());
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Revival_IsOfferedOncePerLosingStreakAndAgainAfterRetry() {
        Play.StartGameWithAdReady();
        GameController game = StartBattle(1);
        GameEndDisplayController end = Play.EndScreen();
        // The first death in the streak offers revival; after the second death Retry appears but
        // the revive button must be inactive.
        Play.WaitEnd("You are dead!", 30);
        Revive(game);
        Play.WaitEnd("You are dead!", 30);
        Program.WaitFor("Retry", () => end.failRetryButton.gameObject.activeInHierarchy, 2);
        Assert.False(end.failReviveButton.gameObject.activeSelf, "no second revival in a streak");
        // Retry goes back to the Start screen; the new round's first death must offer revival
        // again, so the final Revive succeeds.
        Host.Click(end.failRetryButton.gameObject);
        Button start = Find<GameStartDisplayController>().startButton;
        Program.WaitFor("the Start button", () => start.gameObject.activeInHierarchy, 6);
        Host.Click(start.gameObject);
        Program.WaitFor("the round to start", () => game.isInGame(), 3);
        Play.WaitEnd("You are dead!", 30);
        Revive(game);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void TankRestoredOnRevival_GoesOnAlongItsOwnRoute() {
        Play.StartGameWithAdReady();
        MachineSpawner spawner = null;
        GameController game = StartBattle(1, () => {
            Play.Tough();
            // Leaves no soldiers and adds a tank boss whose spawner gets TankRoute2, through four
            // points, as a second waypoint holder.
            Hands.NoSoldiers();
            spawner = Scenes.AddTankBoss(2).machineSpawner;
            spawner.wayPointHolderList = new MachineWayPointHolder[] { spawner.wayPointHolderList[0],
                Scenes.MachinePath("TankRoute2", new Vector3(20, 0, 30), new Vector3(4, 0, 28), new Vector3(-4, 0, 28), new Vector3(-20, 0, 30)) };
        });
        Tank first = null;
        // Waits for the first tank to enter its shooting area, then sets its health to 20 so one
        // weak-point shot removes it within 2 s.
        Program.WaitFor("the first tank to stop and shoot", () => (first = Find<Tank>()) != null && first.GetComponent<MachineShootingSectionMovement>().inShootingArea, 20);
        first.machineHealth.currentHealth = 20;
        Play.Shoot(first.GetComponentInChildren<MachineWeakPoint>().transform.position);
        Program.WaitFor("the first tank to go", () => !first.gameObject.activeSelf, 2);
        Tank second = Find<Tank>();
        Program.WaitFor("the second tank on its way", () => second.machinePatrolMovement.moving, 1);
        // Keeps the second tank's waypoint array, read while it is moving, before the player is
        // killed directly with a 100000 hit.
        MachineWayPoint[] route = second.machinePatrolMovement.GetCurrentWaypoints();
        Find<Player>().CheckHitOrHidden(100000, false, false);
        Play.WaitEnd("You are dead!");
        Revive(game);
        // Assert.Same needs the very same array instance, so the restored tank keeps the route it
        // had before the death.
        Assert.Same(route, Find<Tank>().machinePatrolMovement.GetCurrentWaypoints());
        Assert.Equal(0, Host.ErrorCount);
    }
}
