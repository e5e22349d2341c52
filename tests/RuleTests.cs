/*
 * Drives the game's rules end to end through the Game driver: each test boots the game, feeds it
 * scripted commands such as clicks, waits and frame steps, then reads state back from
 * GameController, UserProfile, ShopController and Leaderboard and from the servers they talk to.
 * Event counters are always attached after booting, so they count only what the test itself then
 * triggers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameControllerTests
{
    /// <summary>Builds with a balance.xml on the download folder whose first threshold is 90 instead of 100.</summary>
    static void BootWithServedBalance(bool downloaded, bool serverReachable)
    {
        // A fixed folder name means each call overwrites the same served balance.xml.
        string dir = Path.Combine(Path.GetTempPath(), "rule-tests-balance");
        Directory.CreateDirectory(dir);
        string bundled = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Balance", "balance.xml"));
        File.WriteAllText(Path.Combine(dir, "balance.xml"), bundled.Replace(">100<", ">90<"));
        Start.Build(30, downloaded);
        // AbsoluteUri turns the local folder into a file URI string; when serverReachable is false
        // it names a subfolder that was never created.
        GameObject.Find("GUI").GetComponent<DownloadManager>().ftpStandalone = new Uri(dir + (serverReachable ? "/" : "/missing/")).AbsoluteUri;
        // Thirty frames pass before the caller reads thresholds.
        Game.Do("frames 30");
    }

    [Fact]
    public void PauseTogglesOnlyInARun()
    {
        Game.Boot();
        // In the main menu Pause does nothing: the state stays MainMenu and timeScale stays 1.
        Game.Do("click Pause");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.Equal(1f, Time.timeScale);
        // During a run Pause sets timeScale to 0 and shows InGameMenu; a second click resumes at
        // 1.
        Game.Do("click Play", "click Pause");
        Assert.Equal(GameState.Paused, Game.State);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.Shown("InGameMenu"));
        Game.Do("click Pause");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BalanceComesFromTheDownloadedFileOnlyWhenEnabledAndPresent()
    {
        BootWithServedBalance(downloaded: true, serverReachable: true);
        // Threshold 0 reads 90 while threshold 1 keeps 120, so only the edited value came from the
        // served file.
        Assert.Equal(90f, GameController.instance.thresholds[0]);
        Assert.Equal(120f, GameController.instance.thresholds[1]);
        // With downloading off, the bundled 100 is used even though the served file exists.
        BootWithServedBalance(downloaded: false, serverReachable: true);
        Assert.Equal(100f, GameController.instance.thresholds[0]);
        // Removing any saved balance.xml leaves the unreachable-server case nothing to read but
        // the bundled values.
        File.Delete(Path.Combine(Application.persistentDataPath, "balance.xml"));
        BootWithServedBalance(downloaded: true, serverReachable: false);
        Assert.Equal(100f, GameController.instance.thresholds[0]);
        // The bundled list holds six thresholds.
        Assert.Equal(6, GameController.instance.thresholds.Count);
    }

    [Fact]
    public void PassingAThresholdUnlocksItOnce()
    {
        Game.Boot();
        var unlocked = new List<int>();
        // Subscribing before Play records every unlock made during the run.
        UserProfile.OnNewSpeedUnlocked += unlocked.Add;
        Game.Do("click Play");
        // With acceleration raised to 15, within 2.5 seconds OnNewSpeedUnlocked reports index 1
        // exactly once, and the run is still going.
        GameObject.Find("Tube").GetComponent<TubeGenerator>().acceleration = 15;
        Game.Do("wait 2.5");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.Equal(new[] { 1 }, unlocked);
        Assert.Equal(1, UserProfile.MaxUnlockedSpeedIndex());
    }
}

public class UserProfileTests
{
    [Fact]
    public void PayingMoreCoinsThanHeldTakesNothing()
    {
        Game.Boot();
        UserProfile.AddCoins(10);
        // PayCoins is all or nothing: 11 against a balance of 10 returns false and leaves 10,
        // while paying exactly 10 leaves 0 and the HUD coin counter shows "0".
        Assert.False(UserProfile.PayCoins(11));
        Assert.Equal(10, UserProfile.GetCoins());
        Assert.True(UserProfile.PayCoins(10));
        Assert.Equal(0, UserProfile.GetCoins());
        Assert.Equal("0", Game.Text("Counters/CoinsCounter/CoinsCounter"));
    }

    [Fact]
    public void SpendingAShipFailsAtZeroUnlessLivesAreDisabled()
    {
        Game.Boot();
        // A fresh boot allows five spent lives; the sixth call fails.
        for (int i = 0; i < 5; i++)
            Assert.True(UserProfile.SpendLife());
        Assert.False(UserProfile.SpendLife());
        // Once lives are disabled SpendLife succeeds without the count going below 0, and Play
        // still starts a run.
        UserProfile.SetLivesDisabled();
        Assert.True(UserProfile.SpendLife());
        Assert.Equal(0, UserProfile.GetLives());
        Game.Do("click Play");
        Assert.Equal(GameState.InGame, Game.State);
    }

    [Fact]
    public void SpeedRecordsKeepTheirHighest()
    {
        Game.Boot();
        var raised = new List<int>();
        UserProfile.OnNewSpeedUnlocked += raised.Add;
        // Unlocking 2 twice and then the lower 1 raises the event once, for 2; neither the repeat
        // nor the lower index fires or lowers the max.
        UserProfile.SpeedThresholdUnlocked(2);
        UserProfile.SpeedThresholdUnlocked(2);
        UserProfile.SpeedThresholdUnlocked(1);
        Assert.Equal(new[] { 2 }, raised);
        Assert.Equal(2, UserProfile.MaxUnlockedSpeedIndex());
        // Speed records and the max threshold keep the highest value given: 150 then 120 leaves
        // 150, and 3 then 1 leaves 3.
        UserProfile.SaveSpeedReached(150);
        UserProfile.SaveSpeedReached(120);
        Assert.Equal(150f, UserProfile.MaxReachedSpeed());
        UserProfile.SetMaxTresholdEverSet(3);
        UserProfile.SetMaxTresholdEverSet(1);
        Assert.Equal(3, UserProfile.GetMaxTresholdEverSet());
    }

    [Fact]
    public void EndOfWeekCountsDownToMondayUtc()
    {
        Game.Boot();
        // Hours are unbounded digits, so the countdown can show more than 24.
        Match m = Regex.Match(UserProfile.StringToEndOfWeek(), @"^H:(\d+) M:(\d{1,2}) s:(\d{1,2})$");
        Assert.True(m.Success, UserProfile.StringToEndOfWeek());
        DateTime now = DateTime.UtcNow;
        // DayOfWeek counts Sunday as 0, so (8 - day) % 7 is the number of days to the next Monday:
        // Sunday gives 1, Saturday 2 and Monday 0. A result equal to today is pushed a week on.
        DateTime monday = now.Date.AddDays((8 - (int)now.DayOfWeek) % 7);
        if (monday <= now) monday = monday.AddDays(7);
        int shown = int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
        // The five-second margin either way covers the time between reading the text and taking
        // now.
        Assert.InRange(shown, (monday - now).TotalSeconds - 5, (monday - now).TotalSeconds + 5);
        Assert.Matches(@"^H:\d+ M:\d+ s:\d+$", Game.Text("MainMenu/Center/WeeklyFrame/WeeklyTimeout"));
    }
}

public class ShopControllerTests
{
    [Fact]
    public void CoinPackIsTheCheapestCoveringTheShortfallElseTheLargest()
    {
        Game.Boot();
        ShopController shop = ShopController.Instance;
        // A shortfall of 500 picks coins_500, 501 moves up to coins_1500, and any need beyond
        // every pack falls back to the largest, coins_5000.
        Assert.Equal("coins_500", shop.FindShopItemWithReward("coin", 500).productId);
        Assert.Equal("coins_1500", shop.FindShopItemWithReward("coin", 501).productId);
        Assert.Equal("coins_5000", shop.FindShopItemWithReward("coin", 5000).productId);
        Assert.Equal("coins_5000", shop.FindShopItemWithReward("coin", 99999).productId);
    }

    [Fact]
    public void PurchaseGrantsCoinsOnlyWhenPaid()
    {
        Game.Boot();
        int ok = 0, failed = 0;
        ShopController.OnSuccessfulPurchase += () => ok++;
        ShopController.OnFailedPurchase += () => failed++;
        ShopController shop = ShopController.Instance;
        // A need of 1000 selects coins_1500; without billing approval only OnFailedPurchase fires
        // and no coins are added.
        shop.SetPendingPurchase(shop.FindShopItemWithReward("coin", 1000));
        shop.ProcessPendingPurchase();
        Assert.Equal((0, 1, 0), (ok, failed, UserProfile.GetCoins()));
        // After approval the same purchase fires OnSuccessfulPurchase and adds the pack's 1500
        // coins.
        Billing.ApproveForTest("coins_1500");
        shop.SetPendingPurchase(shop.FindShopItemWithReward("coin", 1000));
        shop.ProcessPendingPurchase();
        Assert.Equal((1, 1, 1500), (ok, failed, UserProfile.GetCoins()));
    }

    [Fact]
    public void RestoredLivesItemDisablesLives()
    {
        Game.Boot();
        int raised = 0;
        ShopController.OnDisableLivesBought += () => raised++;
        // A restore with nothing approved raises no event.
        Game.Do("click RestorePurchases");
        Assert.Equal(0, raised);
        // With disablelives and coins_500 approved, a restore fires OnDisableLivesBought once,
        // disables lives and hides the ships counter, but adds no coins.
        Billing.ApproveForTest("disablelives", "coins_500");
        Game.Do("click RestorePurchases");
        Assert.Equal(1, raised);
        Assert.True(UserProfile.GetLivesDisabled());
        Assert.Equal(0, UserProfile.GetCoins());
        Assert.False(Game.Gui("Counters/ShipsCounter/ShipsCounter").gameObject.activeSelf);
    }
}

public class LeaderboardTests
{
    [Fact]
    public void ScoreAtGivesNullOutsidePlaceholderUntilDownloaded()
    {
        Game.Boot();
        Leaderboard lb = LeaderboardsController.instance.Leaderboard;
        var changed = new List<(int, int)>();
        Leaderboard.OnScoresChanged += (a, b) => changed.Add((a, b));
        // ScoreAt gives null below 0 and at Count or beyond; inside the range, passing true yields
        // a placeholder whose playerId is -1 before any data arrives.
        Assert.Null(lb.ScoreAt(-1));
        Assert.Null(lb.ScoreAt(lb.Count));
        Assert.Equal(-1, lb.ScoreAt(lb.Count - 1, true).playerId);
        // After one frame OnScoresChanged has reported a range covering the last index, and
        // ScoreAt then returns the server's entry at that rank.
        Game.Do("frames 1");
        Assert.Contains(changed, c => c.Item1 <= lb.Count - 1 && lb.Count - 1 <= c.Item2);
        Assert.Equal(LeaderboardServer.Range(lb.Count - 1, 1)[0].name, lb.ScoreAt(lb.Count - 1).name);
    }

    [Fact]
    public void OnlyABetterRunIsSubmitted()
    {
        Game.Boot();
        int myId = UserProfile.GetPlayerId(), changed = 0;
        Leaderboard.OnMyScoreChanged += c => changed++;
        // The first run's score, between 100 and 110, is submitted and fires OnMyScoreChanged
        // once.
        Game.Do("click Play", "wait 1", "crash", "click DismissSaveMe");
        Assert.Equal(1, changed);
        Assert.InRange(LeaderboardServer.Range(LeaderboardServer.RankOf(myId), 1)[0].score, 100, 110);
        // A stored 500 beats the next run, so the entry keeps 500 with golden false even after the
        // golden font is bought, and no further change event fires.
        LeaderboardServer.Submit(myId, 500, false);
        UserProfile.SetGoldenFontBought();
        Game.Do("click Play", "wait 1", "crash", "click DismissSaveMe");
        LeaderboardServer.Entry mine = LeaderboardServer.Range(LeaderboardServer.RankOf(myId), 1)[0];
        Assert.Equal((500, false, 1), (mine.score, mine.golden, changed));
    }

    [Fact]
    public void TournamentRewardGoesOnceToAPlacedPlayer()
    {
        Game.Boot();
        // A score of 1000 earns 500 coins when the week rolls over and the rewards panel is shown.
        LeaderboardServer.Submit(UserProfile.GetPlayerId(), 1000, false);
        Game.Do("week", "click MainMenu");
        Assert.Equal(500, UserProfile.GetCoins());
        Assert.True(Game.Shown("LBRewadsPanel"));
        // Returning to the menu again pays nothing more.
        Game.Do("click MainMenu");
        Assert.Equal(500, UserProfile.GetCoins());
        // After seeding another entry and rolling a further week, coins stay at 500.
        LeaderboardServer.Seed("Other", 50, 0, false);
        Game.Do("week", "click MainMenu");
        Assert.Equal(500, UserProfile.GetCoins());
    }
}

public class NativeAlertTests
{
    [Fact]
    public void AnswerReachesOnlyTheAlertsOwnHandler()
    {
        Game.Boot();
        Billing.ApproveForTest("goldenfont");
        // Each alert answer reaches only its own dialog: left declines the golden font, and right
        // on the FreeCoins alert plays one video without buying the font.
        Game.Do("click GoldenFont", "alert left", "click FreeCoins", "alert right");
        Assert.False(UserProfile.GetGoldenFontBought());
        Assert.Equal(1, AdColony.VideosShown);
        // Right on a fresh golden font alert buys it, and the video count stays at 1.
        Game.Do("click GoldenFont", "alert right");
        Assert.True(UserProfile.GetGoldenFontBought());
        Assert.Equal(1, AdColony.VideosShown);
    }
}
