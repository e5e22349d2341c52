/*
 * Checks services and helper components by booting the game, driving it with scripted commands and
 * reading back the counters and event lists that Flurry, AdColony, AdNetwork, Steam,
 * ReplayService, Gizmos and EngineHost expose. Leaderboard contents are read as text from
 * Start.Show, and the small static helpers at the top parse that dump into rows and ranks. Run
 * bundles one complete play, crash and game-over sequence so several tests can repeat it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ServiceAndHelperJobTests
{
    static List<string> Rows()
    {
        // Skips the dump up to and including the line starting "leaderboard:" and keeps the
        // non-empty lines after it, one per shown row.
        return Start.Show().Split('\n').SkipWhile(l => !l.StartsWith("leaderboard:")).Skip(1).Where(l => l.Length > 0).ToList();
    }

    static int Rank(string row)
    {
        // The rank sits in the four characters after the first three, so a field of "  61" gives
        // 61; int.Parse accepts the leading spaces.
        return int.Parse(row.Substring(3, 4));
    }

    static string Run()
    {
        // Plays for 10 seconds, crashes and runs 200 frames through game over, returning the log
        // written meanwhile.
        return Game.Log("click Play", "wait 10", "crash", "frames 200");
    }

    /// <summary>Rows, centring on the player at game over, TOP/ME, scrolling pages rows in and out, idle downloads; a destroyed list is let go.</summary>
    [Fact]
    public void LeaderboardShowsCentresScrollsAndDownloads()
    {
        // Sixty seeded players plus the player make 61 ranks, so the last row reads 61.
        Game.Boot(players: 60);
        Assert.DoesNotContain(Rows(), r => r.Contains("Pilot1"));
        Billing.ApproveForTest("goldenfont");
        // Buying the golden font first makes the player's row end in "golden".
        Game.Do("click GoldenFont", "alert right");
        Run();
        string mine = Rows().Single(r => r.Contains("Pilot1"));
        // The player's row shows a score of 100 to 199, the Stm tag, the ME marker and golden,
        // while other rows carry an And or App tag.
        Assert.Matches(@"^   +\d+ Pilot1 +1\d\d Stm ME golden\r?$", mine);
        Assert.Contains(Rows(), r => Regex.IsMatch(r, @"^ +\d+ \w+ +\d+ (And|App)\r?$"));
        // The toggle reads ME while the top of the list is shown, so the first row is rank 1.
        Game.Do("click ToggleMyAndTopScore");
        Assert.Equal("ME", Game.Text("MainMenu/Center/But_MyAndTopScore/Info"));
        Assert.Equal(1, Rank(Rows()[0]));
        // Twenty-five scroll steps page rows in at the bottom and drop them at the top: after 30
        // frames the window starts past rank 30, ends at 61, holds at most 20 rows and no "..."
        // placeholder is left.
        for (int i = 0; i < 25; i++) Game.Do("scroll 1");
        Game.Do("frames 30");
        Assert.True(Rank(Rows()[0]) > 30 && Rank(Rows().Last()) == 61 && Rows().Count <= 20);
        Assert.DoesNotContain(Rows(), r => r.Contains("..."));
        // Toggling back to TOP centres on the player again within one frame.
        Game.Do("click ToggleMyAndTopScore");
        Assert.Equal("TOP", Game.Text("MainMenu/Center/But_MyAndTopScore/Info"));
        Game.Do("frames 1");
        Assert.Matches(@"^   +\d+ Pilot1", Rows().Single(r => r.Contains("Pilot1")));
        // With the list view destroyed, the next run must log no error.
        UnityEngine.Object.Destroy(Game.Gui("MainMenu/Center/Leaderboard").gameObject);
        Assert.DoesNotContain("Error", Run());
    }

    /// <summary>Countdown and rewards labels, info panel, last week's results shown once with the reward granted once.</summary>
    [Fact]
    public void TournamentLabelsAndLastWeekResults()
    {
        Game.Boot(players: 5);
        // The countdown uses the H/M/s format, and the weekly bonus label reads +500.
        Assert.Matches(@"^H:\d+ M:\d+ s:\d+$", Game.Text("MainMenu/Center/WeeklyFrame/WeeklyTimeout"));
        Assert.Equal("+500", Game.Text("MainMenu/Center/WeeklyFrame/WeeklyBonus"));
        // The info panel shows +200 for third place and the same countdown text as the menu.
        Game.Do("click ShowLeaderboardInfoPanel", "wait 1");
        Assert.True(Game.Shown("LBInfoPanel"));
        Assert.Equal("+200", Game.Text("LBInfoPanel/frame/WeeklyBonus_03"));
        Assert.Equal(Game.Text("MainMenu/Center/WeeklyFrame/WeeklyTimeout"), Game.Text("LBInfoPanel/WeeklyFrame/WeeklyTimeout"));
        Game.Do("press B");
        Run();
        // Coins are read after the run, so only the week's reward is counted.
        int coins = UserProfile.GetCoins();
        // With five seeded players the player places third when the week rolls: Position_03 names
        // Pilot1 with its MeFrame on and a +200 reward, paid once.
        Game.Do("week", "press B");
        Assert.True(Game.Shown("LBRewadsPanel"));
        Assert.Equal("Pilot1", Game.Text("LBRewadsPanel/Position_03/Name"));
        Assert.True(Game.Gui("LBRewadsPanel/Position_03/MeFrame").gameObject.activeSelf);
        Assert.EndsWith("+200", Game.Text("LBRewadsPanel/Position_03/Reward"));
        Assert.Equal(coins + 200, UserProfile.GetCoins());
        // After A and a return to the menu the panel is gone and no second reward is paid.
        Game.Do("press A", "click MainMenu");
        Assert.False(Game.Shown("LBRewadsPanel"));
        Assert.Equal(coins + 200, UserProfile.GetCoins());
    }

    /// <summary>The special offer shows the nick; dismissing a set offer is sent to analytics.</summary>
    [Fact]
    public void SpecialOfferShowsNickAndReportsDismissal()
    {
        Game.Boot();
        Game.Do("click ShowSpecialOffer");
        Assert.True(Game.Shown("SpecialOffer"));
        // The title ends with the player's nick and "!".
        Assert.EndsWith("Pilot1!", Game.Text("SpecialOffer/PopupTitle"));
        // Esc closes an offer opened directly, and nothing is logged.
        Game.Do("press Esc");
        Assert.False(Game.Shown("SpecialOffer"));
        Assert.DoesNotContain(Flurry.Events, e => e.StartsWith("SPECIAL_OFFER"));
        // An offer set through the "offer ECoinsPromo" command logs its dismissal as SPECIAL_OFFER
        // with type coins_offer and action dismissed.
        Game.Do("offer ECoinsPromo", "press Esc");
        Assert.Contains("SPECIAL_OFFER {type=coins_offer,action=dismissed}", Flurry.Events);
    }

    /// <summary>Esc asks, B cancels (Return no longer quits), A shuts Steam down and quits.</summary>
    [Fact]
    public void QuitAsksCancelsAndQuits()
    {
        Game.Boot();
        // In the menu Esc opens the quit confirmation and B cancels it.
        Game.Do("press Esc");
        Assert.True(Game.Shown("QuitConfirmation"));
        Game.Do("press B");
        Assert.False(Game.Shown("QuitConfirmation"));
        // Return during a run neither shuts Steam down nor quits.
        Game.Do("click Play", "press Return");
        Assert.False(Steam.IsShutDown || EngineHost.QuitRequested);
        // The first Esc and A leave the run for the menu; the second pair shuts Steam down and
        // requests the quit.
        Game.Do("press Esc", "press A", "press Esc", "press A");
        Assert.True(Steam.IsShutDown && EngineHost.QuitRequested);
    }

    /// <summary>The session starts; save-me outcomes and the first Faster tap are sent.</summary>
    [Fact]
    public void AnalyticsSessionSaveMeAndFaster()
    {
        Game.Boot();
        // A session id exists right after boot.
        Assert.NotNull(Flurry.SessionId);
        // Only the first Faster tap is logged; the later taps and both Slower taps log nothing.
        Game.Do("click SetFaster", "click SetFaster", "click SetSlower", "click SetSlower");
        // At level 1, the left answer on a real-currency save-me logs cancelled and the right
        // answer logs failed; dismissing then logs inapp dismissed.
        Game.Do("click Play", "wait 1", "crash", "click SaveMe", "alert left", "click SaveMe", "alert right", "click DismissSaveMe");
        // After a coin, save-me is logged as used with inapp; the second crash reaches level 2,
        // offers the ad and, left for 6 seconds, logs timed_out.
        Game.Do("click Play", "wait 1", "coin", "crash", "click SaveMe", "wait 1", "crash", "wait 6");
        Assert.Equal(new[] { "FASTER_TAPPED", "SAVE_ME {level=1,currency=real,action=cancelled}",
            "SAVE_ME {level=1,currency=real,action=failed}", "SAVE_ME {level=1,currency=inapp,action=dismissed}",
            "SAVE_ME {level=1,currency=inapp,action=used}", "SAVE_ME {level=2,currency=ad,action=timed_out}" }, Flurry.Events);
    }

    /// <summary>An ad's reward with audio paused meanwhile, the menu's interstitial, the HUD above a banner.</summary>
    [Fact]
    public void AdsRewardPauseAudioInterstitialAndBanner()
    {
        Game.Boot();
        bool pausedDuringVideo = false;
        // Records whether audio was paused at the moment the video started.
        AdColony.OnVideoStarted += () => pausedDuringVideo = AudioListener.pause;
        // FreeCoins adds nothing until its alert is answered right; then it adds
        // AdSettings.freeCoinsAmount, and audio has resumed afterwards.
        Game.Do("click FreeCoins");
        Assert.Equal(0, UserProfile.GetCoins());
        Game.Do("alert right");
        Assert.Equal(AdSettings.freeCoinsAmount, UserProfile.GetCoins());
        Assert.True(pausedDuringVideo);
        Assert.False(AudioListener.pause);
        int shown = AdNetwork.InterstitialsShown;
        // Going to the main menu shows exactly one interstitial.
        Game.Do("click MainMenu");
        Assert.Equal(shown + 1, AdNetwork.InterstitialsShown);
        Transform speed = Game.Gui("HUD/Center/BackgroundParent/Background");
        // A banner of 0.1 lifts the speed HUD background above 0; removing the banner returns it
        // to 0.
        Game.Do("banner 0.1");
        Assert.True(speed.localPosition.y > 0);
        Game.Do("banner off");
        Assert.Equal(0, speed.localPosition.y);
    }

    /// <summary>A near pass plays a flyby, reusing an idle source or adding one; a crash stops them and plays the death sound; a coin its sound.</summary>
    [Fact]
    public void CollisionSounds()
    {
        Game.Boot();
        Game.Do("click Play", "wait 1");
        // Flyby sources are the children of SoundParent whose names contain ObstacleSound.
        Transform parent = GameObject.Find("Main Camera").transform.Find("SoundParent");
        Func<List<AudioSource>> flybys = () => parent.GetComponentsInChildren<AudioSource>().Where(a => a.name.Contains("ObstacleSound")).ToList();
        // One pass plays one flyby; a second pass while it plays adds another source.
        Game.Do("pass");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.Single(flybys(), a => a.isPlaying);
        Game.Do("pass");
        Assert.Equal(2, flybys().Count(a => a.isPlaying));
        // Both have stopped after 2 seconds, so two more passes reuse them and the count stays at
        // 2.
        Game.Do("wait 2", "pass", "pass");
        Assert.Equal(2, flybys().Count);
        Game.Do("coin");
        Assert.True(parent.Find("CoinSound").audio.isPlaying);
        // A crash plays DeathSound and stops every flyby.
        Game.Do("crash");
        Assert.True(parent.Find("DeathSound").audio.isPlaying);
        Assert.DoesNotContain(flybys(), a => a.isPlaying);
    }

    /// <summary>The FPS label, a debug item shown with --debug, shows the mean of the frame rates, red, yellow or green.</summary>
    [Fact]
    public void FpsCounterShowsMeanRateAndColour()
    {
        Game.Boot();
        // Without debug the FPS item stays hidden.
        Assert.False(GameObject.Find("DebugItems").transform.Find("FPS").gameObject.activeSelf);
        Start.Build(debug: true);
        Transform fps = GameObject.Find("DebugItems").transform.Find("FPS");
        SpriteText label = fps.GetComponent<SpriteText>();
        // Ten frames of 0.2 s give "5.00 FPS" in red; thirty frames of 0.05 s give "20.00 FPS" in
        // yellow.
        for (int i = 0; i < 10; i++) EngineHost.RunFrame(0.2f);
        Assert.True(fps.gameObject.activeSelf);
        Assert.Equal(("5.00 FPS", Color.red), (label.Text, label.color));
        for (int i = 0; i < 30; i++) EngineHost.RunFrame(0.05f);
        Assert.Equal(("20.00 FPS", Color.yellow), (label.Text, label.color));
        // Alternating 0.01 s and 0.1 s frames have rates of 100 and 10, a mean of 55, which is
        // inside 45 to 65 and green; averaging frame times instead would give about 18.
        for (int i = 0; i < 20; i++) EngineHost.RunFrame(i % 2 == 0 ? 0.01f : 0.1f);
        // The invariant culture parses the label's "." decimal regardless of the machine's locale.
        Assert.InRange(float.Parse(label.Text.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 45, 65);
        Assert.Equal(Color.green, label.color);
    }

    /// <summary>An animated colour is copied to the text, or to a button, when it changes.</summary>
    [Fact]
    public void ColorAnimationHelperCopiesChangedColour()
    {
        Game.Boot();
        SpriteText text = new GameObject("Label").AddComponent<SpriteText>();
        EZGuiColorAnimationHelper helper = text.gameObject.AddComponent<EZGuiColorAnimationHelper>();
        UIButton button = new GameObject("Button").AddComponent<UIButton>();
        EZGuiColorAnimationHelper buttonHelper = button.gameObject.AddComponent<EZGuiColorAnimationHelper>();
        // Setting the helpers' colour copies it to the text and to the button on the next frame.
        helper.Color = buttonHelper.Color = Color.red;
        Game.Do("frames 1");
        Assert.Equal(Color.red, text.Color);
        Assert.Equal(Color.red, button.Color);
        // A direct change to the text is kept while the helper's colour stays the same; a new
        // helper colour is copied again.
        text.Color = Color.blue;
        Game.Do("frames 1");
        Assert.Equal(Color.blue, text.Color);
        helper.Color = Color.green;
        Game.Do("frames 1");
        Assert.Equal(Color.green, text.Color);
    }

    /// <summary>CrossHair draws three magenta lines through its position.</summary>
    [Fact]
    public void CrossHairDrawsThreeMagentaLines()
    {
        Game.Boot();
        GameObject go = new GameObject("Marker");
        go.transform.position = new Vector3(1, 2, 3);
        go.AddComponent<CrossHair>();
        Gizmos.Lines.Clear();
        // Each of the three lines is magenta and centred on the object's position.
        go.SendMessage("OnDrawGizmos");
        Assert.Equal(3, Gizmos.Lines.Count);
        Assert.All(Gizmos.Lines, l => Assert.True(l.color == Color.magenta && (l.from + l.to) / 2 == go.transform.position));
        // Three distinct direction vectors mean no line is drawn twice.
        Assert.Equal(3, Gizmos.Lines.Select(l => l.to - l.from).Distinct().Count());
    }

    /// <summary>A too wide or too tall window is cut back; the cursor hides in a run and shows in menus.</summary>
    [Fact]
    public void WindowShapeAndCursor()
    {
        Game.Boot();
        // 2000 by 800 is cut to 1600 wide and 500 by 1200 to 1000 tall, both ending at a 2:1
        // ratio.
        Screen.SetResolution(2000, 800, false);
        Game.Do("frames 1");
        Assert.Equal((1600, 800), (Screen.width, Screen.height));
        Screen.SetResolution(500, 1200, false);
        Game.Do("frames 1");
        Assert.Equal((500, 1000), (Screen.width, Screen.height));
        Game.Do("click Play");
        // The cursor hides in a run, shows again on the Esc prompt and stays visible back in the
        // main menu.
        Assert.False(Screen.showCursor);
        Game.Do("press Esc");
        Assert.True(Screen.showCursor);
        Game.Do("press A");
        Assert.True(Screen.showCursor && Game.Shown("MainMenu"));
    }

    /// <summary>Not signed in, the settings' achievements and leaderboards buttons are off; the sign-in button is removed.</summary>
    [Fact]
    public void SignInButtonsFollowSignIn()
    {
        Game.Boot();
        Game.Do("click Settings");
        Assert.True(Game.Shown("SettingsPopup"));
        // Each button has both its renderer and its collider off.
        foreach (string b in new[] { "But_Achievements", "But_Leaderboards" })
            Assert.False(Game.Gui("SettingsPopup/" + b).GetComponent<Renderer>().enabled || Game.Gui("SettingsPopup/" + b).GetComponent<Collider>().enabled);
        // The sign-in button has been removed, so Gui returns null for it.
        Assert.Null(Game.Gui("SettingsPopup/But_SignIn"));
    }

    /// <summary>Replay and ReplayHUB reach the replay service.</summary>
    [Fact]
    public void ReplayButtonsReachService()
    {
        Game.Boot();
        // Replay opens one share dialog and ReplayHUB opens one hub, each without touching the
        // other's counter.
        Game.Do("click Replay");
        Assert.Equal((1, 0), (ReplayService.ShareDialogsOpened, ReplayService.HubsOpened));
        Game.Do("click ReplayHUB");
        Assert.Equal((1, 1), (ReplayService.ShareDialogsOpened, ReplayService.HubsOpened));
    }
}
