/*
 * Drives the whole game through scripted steps and checks what ends up on screen and in saved
 * state. Each test boots through Game.Boot or Start.Build and passes step strings to Game.Do,
 * which runs them in order: press, click, type, wait, crash, coin, alert, slide and frames. It
 * then reads GUI objects by path through Game.Gui, Game.Text and Game.Shown, along with the game
 * state, UserProfile, and the counters and request lists kept by the ad, billing, analytics and
 * dialog classes. Game.Log runs steps and returns what was logged meanwhile. Later steps depend on
 * the state earlier ones leave, so reordering them changes what must be expected.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuJobTests
{
    /// <summary>
    /// The pad hint panel is found by its full scene path; Hint("A") reads the text of
    /// Group_A/A_desc inside it.
    /// </summary>
    static Transform Pad() { return GameObject.Find("ButtonInput/PadButtonDesc").transform; }
    static string Hint(string b) { return Pad().Find("Group_" + b + "/" + b + "_desc").GetComponent<SpriteText>().Text; }
    static T Get<T>(string path) where T : Component { return Game.Gui(path).GetComponent<T>(); }
    /// <summary>
    /// The starting speed is read as label text, so it is compared with strings like "100".
    /// </summary>
    static string Speed() { return Game.Text("MainMenu/Center/StartingSpeed"); }

    // Boot reads the downloaded balance, drops the loading screen, shows the menu and the login popup.
    [Fact]
    public void BootShowsMenuCountersAndLoginFromDownloadedBalance()
    {
        // Only the second argument differs from the build further down, and the test expects that
        // flag alone to decide whether the Resources fallback message appears in 30 frames of log.
        Start.Build(30, true);
        string log = Game.Log("frames 30");
        Assert.DoesNotContain("loading file from Resources", log);
        Assert.Equal(6, GameController.instance.thresholds.Count);
        // Gui must give null: the loading screen has to be gone from the scene, not merely hidden.
        Assert.Null(Game.Gui("Shortbreak"));
        Assert.True(Game.Shown("MainMenu") && Game.Shown("Login"));
        Assert.Equal("0", Game.Text("Counters/CoinsCounter/CoinsCounter"));
        // Five ships at boot; PlaySpendsShipStartsRunOrOpensShipsShop counts down from this.
        Assert.Equal("5", Game.Text("Counters/ShipsCounter/ShipsCounter"));
        Assert.Equal("100", Speed());
        Start.Build(30, false);
        Assert.Contains("loading file from Resources", Game.Log("frames 30"));
    }

    // The nick is cleaned, OK/Return work from 3 characters, then the leaderboards and pad buttons are on.
    [Fact]
    public void LoginSetsCleanedNickFromThreeCharacters()
    {
        // login: false leaves the login popup open for typing; the default boot used elsewhere
        // lets pad keys reach the menu at once.
        Game.Boot(login: false);
        // The '!' becomes '#', so "a!" is "a#", two characters, one short of the minimum: Return
        // is ignored and the leaderboard stays empty.
        Game.Do("type a!", "press Return");
        Assert.Equal(0, Get<UIScrollList>("MainMenu/Center/Leaderboard/List").Count);
        Assert.False(Get<UIButton>("Login/But_OK").controlIsEnabled);
        Assert.True(Game.Shown("Login"));
        // Typing b gives "a#b", three characters, which enables OK.
        Game.Do("type b");
        Assert.True(Get<UIButton>("Login/But_OK").controlIsEnabled);
        Game.Do("press Return");
        Assert.Equal("a#b", UserProfile.GetNick());
        Assert.False(Game.Shown("Login"));
        Assert.True(UserProfile.GetPlayerId() > 0);
        // Twenty leaderboard rows must arrive with login, against zero before.
        Assert.Equal(20, Get<UIScrollList>("MainMenu/Center/Leaderboard/List").Count);
        Game.Do("press A");
        Assert.Equal(GameState.InGame, Game.State);
    }

    // Each bound key runs its action, hints show their texts, a pad press brings the hints into view.
    [Fact]
    public void PadButtonsRunBoundActionsAndShowHints()
    {
        Game.Boot();
        // An x above 50 means the hint panel is out of view; the first pad press must bring it
        // below 50.
        Assert.True(Pad().localPosition.x > 50);
        Game.Do("press X");
        Assert.True(Pad().localPosition.x < 50 && Game.Shown("SettingsPopup"));
        // With settings open the hints describe that popup; then A closes it and RB raises the
        // starting speed one step, 100 to 120, putting the menu hints back.
        Assert.Equal(new[] { "OK", "SENSITIVITY", "DISMISS" }, new[] { Hint("A"), Hint("LB"), Hint("B") });
        Game.Do("press A", "press RB");
        Assert.Equal(new[] { "PLAY", "SET SPEED", "SETTINGS" }, new[] { Hint("A"), Hint("LB"), Hint("X") });
        // The menu binds nothing to B, so its hint group is hidden.
        Assert.False(Pad().Find("Group_B").gameObject.activeSelf);
        Assert.Equal("120", Speed());
        // LB steps the speed back to 100; Start opens the quit confirmation.
        Game.Do("press LB", "press Start");
        Assert.Equal("100", Speed());
        Assert.True(Game.Shown("QuitConfirmation"));
        Game.Do("press B");
        Assert.False(Game.Shown("QuitConfirmation"));
        // Esc reopens the confirmation and Return accepts it; the quit shows as the host's
        // QuitRequested flag, which the stub Application.Quit sets, plus the shutdown flag read
        // here.
        Game.Do("press Esc", "press Return");
        Assert.True(EngineHost.QuitRequested && Steam.IsShutDown);
    }

    // A locked speed disables Play, Esc goes back and A plays again, Faster pulses for an unchosen unlocked speed, first tap sent once.
    [Fact]
    public void StartingSpeedLocksGoesBackPulsesAndReportsFirstTap()
    {
        Game.Boot();
        // 10.2 seconds passes the first threshold (the unlock test puts it between 9.8 and 10.2),
        // so 120 is unlocked; Start then A return to a menu still at 100, where Faster pulses.
        Game.Do("click Play", "wait 10.2", "press Start", "press A");
        Animation pulse = Get<Animation>("MainMenu/Center/But_Faster");
        Assert.True(pulse.isPlaying);
        // Slower then Faster selects 120, the unlocked speed, which stops the pulse; the next
        // Faster reaches 140, which is locked.
        Game.Do("click SetSlower", "click SetFaster");
        Assert.False(pulse.isPlaying);
        Game.Do("click SetFaster");
        Assert.True(Game.Shown("MainMenu/Center/LockedPanel"));
        Assert.Equal("140 LOCKED", Game.Text("MainMenu/Center/LockedPanel/Locked"));
        Assert.False(Get<UIButton>("MainMenu/Center/But_Play").controlIsEnabled);
        // Esc leaves the locked 140 for the highest unlocked speed, 120.
        Game.Do("press Esc");
        Assert.Equal("120", Speed());
        Assert.True(Get<UIButton>("MainMenu/Center/But_Play").controlIsEnabled && !Game.Shown("MainMenu/Center/LockedPanel"));
        // Faster was tapped three times, but the first-tap event must be recorded exactly once.
        Assert.Single(Flurry.Events.Where(e => e == "FASTER_TAPPED"));
        Game.Do("press A");
        Assert.Equal(GameState.InGame, Game.State);
    }

    // Play spends a ship and starts at the chosen speed with the tutorial first; no ships opens the ships shop.
    [Fact]
    public void PlaySpendsShipStartsRunOrOpensShipsShop()
    {
        Game.Boot();
        Game.Do("click Play");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.True(Game.Shown("HUD") && !Game.Shown("MainMenu"));
        // Boot gives 5 ships, so one Play leaves 4.
        Assert.Equal(4, UserProfile.GetLives());
        // The first run shows the steering hint instead of the speed banner.
        Assert.Equal("Drag to steer", Game.Text("HUD/Center/NewSpeedInfo"));
        Assert.Equal("100", Game.Text("HUD/Center/BackgroundParent/Background"));
        // Four more rounds of pause, MENU and Play spend the rest, 4 down to 0; these later runs
        // show the starting-speed banner.
        for (int i = 0; i < 4; i++) Game.Do("press Start", "press A", "click Play");
        Assert.Equal("STARTED AT SPEED", Game.Text("HUD/Center/NewSpeedInfo/speed"));
        Assert.Equal("100", Game.Text("HUD/Center/NewSpeedInfo"));
        // With 0 ships Play starts no run: the state stays MainMenu and the shop opens on the
        // ships tab.
        Game.Do("press Start", "press A", "click Play");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.True(Game.Shown("Shop") && Game.Shown("Shop/ShipsPanel") && !Game.Shown("Shop/CoinsPanel"));
        Assert.True(Get<UIRadioBtn>("Shop/Radiobuttons/Ships").Value);
    }

    // Start/Esc pause and resume with the in-game menu; MENU quits to the main menu.
    [Fact]
    public void PauseResumesAndQuitsToMenu()
    {
        Game.Boot();
        Game.Do("click Play", "press Start");
        Assert.Equal(GameState.Paused, Game.State);
        // Pausing stops time through timeScale 0; resuming sets it back to 1.
        Assert.True(Time.timeScale == 0 && Game.Shown("InGameMenu"));
        Game.Do("press Start");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.True(Time.timeScale == 1 && !Game.Shown("InGameMenu"));
        Game.Do("press Esc");
        Assert.Equal(GameState.Paused, Game.State);
        Game.Do("press Esc");
        Assert.Equal(GameState.InGame, Game.State);
        // In the pause menu A is MENU, which leaves the run.
        Game.Do("press Start", "press A");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.True(Game.Shown("MainMenu") && !Game.Shown("HUD") && !Game.Shown("InGameMenu"));
    }
}

public class RunJobTests
{
    static T Get<T>(string path) where T : Component { return Game.Gui(path).GetComponent<T>(); }
    static bool Active(string path) { return Game.Gui(path).gameObject.activeSelf; }

    static void AssertSensitivity(float v)
    {
        // Saved value and all three sliders must agree to three decimals, and the pilot value
        // follows 1 + 4v: 0.5 gives 3, 0.9 gives 4.6.
        Assert.Equal(v, UserProfile.GetSavedSensitivity(), 3);
        foreach (string s in new[] { "SettingsPopup/Slider", "InGameMenu/WindowLower/Slider", "SummaryScreen/WindowLower/Slider" })
            Assert.Equal(v, Get<UISlider>(s).Value, 3);
        Assert.Equal(1 + 4 * v, Pilot.sensitivity, 3);
    }

    // Boot applies the saved sensitivity; RB/LB in settings and pause and a released slider save the sensitivity; B in settings restores it.
    [Fact]
    public void SensitivityButtonsAndSlidersSaveAndSync()
    {
        Game.Boot();
        AssertSensitivity(0.5f);
        // RB in settings adds 0.1 (0.5 to 0.6) and saves at once; B then puts back 0.5.
        Game.Do("press X", "press RB");
        AssertSensitivity(0.6f);
        Game.Do("press B");
        AssertSensitivity(0.5f);
        // LB in the pause menu takes 0.1 off: 0.5 to 0.4.
        Game.Do("click Play", "press Start", "press LB");
        AssertSensitivity(0.4f);
        // A goes to the menu, Play and crash bring save-me, B dismisses it to the summary, whose
        // slider released at 0.9 saves that value.
        Game.Do("press A", "click Play", "crash", "press B", "slide summary 0.9");
        AssertSensitivity(0.9f);
    }

    // X opens settings; music, sound and fullscreen toggles; OK closes.
    [Fact]
    public void SettingsTogglesMusicSoundFullscreen()
    {
        Game.Boot();
        Game.Do("press X", "click MusicToggle", "click SoundToggle", "click ToggleFullscreen");
        Assert.True(Game.Shown("SettingsPopup"));
        // Music is the main camera's audio source; sound effects sit under its SoundParent child,
        // which the sound toggle deactivates.
        AudioSource music = Camera.main.audio;
        Assert.False(music.enabled);
        // The off signs in settings and in the pause menu must change together.
        Assert.True(Get<Renderer>("SettingsPopup/But_Music/OffSign").enabled && Get<Renderer>("InGameMenu/WindowUpper/But_Music/OffSign").enabled);
        Assert.True(Get<Renderer>("SettingsPopup/But_Sounds/OffSign").enabled && Get<Renderer>("InGameMenu/WindowUpper/But_Sounds/OffSign").enabled);
        Assert.False(GameObject.Find("Main Camera").transform.Find("SoundParent").gameObject.activeSelf);
        // The fullscreen toggle writes Screen.fullScreen, which the stub stores as set, and the
        // button title mirrors it.
        Assert.True(Screen.fullScreen);
        Assert.Equal("FULLSCREEN ON", Game.Text("SettingsPopup/But_ToggleFullscreen/title"));
        Game.Do("click MusicToggle", "click SoundToggle", "click ToggleFullscreen", "press A");
        // Turning music back on must start it playing again, not only enable it.
        Assert.True(music.enabled && music.isPlaying && !Get<Renderer>("SettingsPopup/But_Music/OffSign").enabled);
        Assert.True(GameObject.Find("Main Camera").transform.Find("SoundParent").gameObject.activeSelf);
        Assert.Equal("FULLSCREEN OFF", Game.Text("SettingsPopup/But_ToggleFullscreen/title"));
        Assert.False(Game.Shown("SettingsPopup"));
    }

    // Crash opens save-me; coins resume, every 2nd is an ad, short of coins an unpaid pack restarts the countdown, timeout ends.
    [Fact]
    public void CrashSaveMePaysAdsAndUnpaidPackTimesOut()
    {
        Game.Boot();
        // One coin is collected before the crash, exactly the first save-me price.
        Game.Do("click Play", "coin", "crash");
        Assert.Equal(GameState.SaveMe, Game.State);
        Assert.True(GameObject.Find("Main Camera/SoundParent/DeathSound").audio.isPlaying);
        Assert.True(Game.Shown("SaveMe"));
        // Price 1; this is save-me 1 of at most 8.
        Assert.Equal(new[] { "1", "1", "/8" }, new[] { Game.Text("SaveMe/Frame/But_Repair/CoinsVersion/price"), Game.Text("SaveMe/Frame/CurrentLabel"), Game.Text("SaveMe/Frame/MaxLabel") });
        // A pays with coins: 1 - 1 leaves 0.
        Game.Do("press A");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.Equal(0, UserProfile.GetCoins());
        Game.Do("crash");
        // The second save-me offers the ad version; A plays one video.
        Assert.True(Active("SaveMe/Frame/But_Repair/AdsVersion"));
        Game.Do("press A");
        Assert.Equal(1, AdColony.VideosShown);
        Assert.Equal(GameState.InGame, Game.State);
        // With no coins, the third save-me's A (after 4 seconds) opens a dialog offering the
        // 500-coin pack.
        Game.Do("crash", "wait 4", "press A");
        Assert.Contains("500 coins", NativeDialog.Message);
        // Answering the alert with its right button sends the purchase request, which is never
        // paid; the countdown restarts, so 4 seconds later save-me is still open and 1.5 more end
        // the run.
        Game.Do("wait 3", "alert right", "wait 4");
        Assert.Equal(new[] { "coins_500" }, Billing.Requests);
        Assert.Equal(GameState.SaveMe, Game.State);
        Game.Do("wait 1.5");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.True(Game.Shown("SummaryScreen") && !Game.Shown("SaveMe"));
    }

    // Dismissing ends the run; a bought pack pays; after the last allowed save-me a crash ends the run at once.
    [Fact]
    public void SaveMeDismissEndsRunAndLastSaveMeEndsAtOnce()
    {
        Game.Boot();
        Game.Do("click Play", "crash", "press B");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.True(Game.Shown("SummaryScreen") && !Game.Shown("SaveMe"));
        // From here the 500-coin pack is approved when requested.
        Billing.ApproveForTest("coins_500");
        // A on the summary plays again; at the crash, A with no coins asks for the pack, and
        // approval pays: 500 minus the price of 1 leaves 499.
        Game.Do("press A", "crash", "press A", "alert right");
        Assert.Equal(GameState.InGame, Game.State);
        Assert.Equal(499, UserProfile.GetCoins());
        // Save-mes 2 to 8 are all taken, reaching the limit shown as /8.
        for (int i = 2; i <= 8; i++) Game.Do("crash", "press A");
        Assert.Equal(GameState.InGame, Game.State);
        // A ninth crash skips save-me and ends the run at once.
        Game.Do("crash");
        Assert.Equal(GameState.MainMenu, Game.State);
        Assert.True(Game.Shown("SummaryScreen") && !Game.Shown("SaveMe"));
    }

    // A coin flown through is removed, counted and sounded; coins fade near the camera; a destroyed sound manager is let go.
    [Fact]
    public void CoinIsCollectedWithSoundAndFadesNearCamera()
    {
        Game.Boot();
        Game.Do("click Play");
        // Sending OnTriggerEnter to the camera is how the test makes it fly through the coin.
        Collider coin = Scene.MakeThing(false);
        GameObject.Find("Main Camera").SendMessage("OnTriggerEnter", coin);
        Game.Do("frames 1");
        // Destroy takes effect at the end of the frame, after which the stub's == treats the coin
        // as null.
        Assert.True(coin == null);
        Assert.Equal(1, UserProfile.GetCoins());
        Assert.True(GameObject.Find("Main Camera/SoundParent/CoinSound").audio.isPlaying);
        Collider near = Scene.MakeThing(false);
        // A coin 1.75 units ahead must fade to half alpha within two frames.
        near.transform.position = new Vector3(0, 0, 1.75f);
        Game.Do("frames 2");
        Assert.Equal(0.5f, near.renderer.material.GetColor("_TexColor").a, 3);
        // With the sound parent destroyed, the next coin must log no error and still count: 2
        // coins.
        UnityEngine.Object.Destroy(GameObject.Find("Main Camera/SoundParent"));
        Assert.DoesNotContain("Error", Game.Log("frames 1", "coin"));
        Assert.Equal(2, UserProfile.GetCoins());
    }

    // The summary shows speed, coins, NEW HISCORE with ships refilled and the unlock; Play again / Menu.
    [Fact]
    public void SummaryShowsRunResultsHiscoreAndUnlock()
    {
        Game.Boot();
        // 10.6 seconds passes the first threshold and ends at speed 121; one coin is collected
        // before the crash and B ends the run.
        Game.Do("click Play", "wait 10.6", "coin", "crash", "press B");
        Assert.True(Game.Shown("SummaryScreen"));
        Assert.Equal("121", Game.Text("SummaryScreen/WindowUpper/LowerPart/SpeedValue"));
        Assert.Equal("1", Game.Text("SummaryScreen/WindowUpper/Coins/CoinsCounter"));
        Assert.True(Active("SummaryScreen/WindowUpper/HidePart_ifNoHiscore"));
        Assert.Equal("NEW HISCORE", Game.Text("SummaryScreen/WindowUpper/HidePart_ifNoHiscore/ShipsRestored"));
        // The run spent a ship (5 to 4) and the new hiscore restores it to 5.
        Assert.Equal(5, UserProfile.GetLives());
        Assert.True(Active("SummaryScreen/WindowUpper/LowerPart/UnlockInfo"));
        // UnlockInfo names the speed unlocked during this run, 120.
        Assert.Equal("120", Game.Text("SummaryScreen/WindowUpper/LowerPart/UnlockInfo"));
        // A plays again and spends a ship; crashing at once gives no hiscore and no unlock, so
        // ships stay at 4.
        Game.Do("press A", "crash", "press B");
        Assert.False(Active("SummaryScreen/WindowUpper/HidePart_ifNoHiscore"));
        Assert.False(Active("SummaryScreen/WindowUpper/LowerPart/UnlockInfo"));
        Assert.Equal(4, UserProfile.GetLives());
        Game.Do("press B");
        Assert.True(Game.Shown("MainMenu") && !Game.Shown("SummaryScreen"));
    }

    // Passing the next threshold in a run unlocks it and shows NEW SPEED UNLOCKED.
    [Fact]
    public void PassingThresholdUnlocksSpeed()
    {
        Game.Boot();
        // At 9.8 seconds the threshold is not yet passed; 0.4 more, 10.2 in all, unlocks index 1,
        // speed 120.
        Game.Do("click Play", "wait 9.8");
        Assert.Equal(0, UserProfile.MaxUnlockedSpeedIndex());
        Game.Do("wait 0.4");
        Assert.Equal(1, UserProfile.MaxUnlockedSpeedIndex());
        Assert.Equal("NEW SPEED UNLOCKED", Game.Text("HUD/Center/NewSpeedInfo/speed"));
        Assert.Equal("120", Game.Text("HUD/Center/NewSpeedInfo"));
        // Back in the menu the starting speed has moved to the new 120 and is not locked.
        Game.Do("press Start", "press A");
        Assert.Equal("120", Game.Text("MainMenu/Center/StartingSpeed"));
        Assert.False(Game.Shown("MainMenu/Center/LockedPanel"));
    }

    // Shop tabs, free coins and ships after alert and ad, unpaid purchases grant nothing.
    [Fact]
    public void ShopTabsFreeRewardsAndUnpaidPurchases()
    {
        Game.Boot();
        Game.Do("click AddCoins");
        Assert.True(Game.Shown("Shop") && Game.Shown("Shop/CoinsPanel") && !Game.Shown("Shop/ShipsPanel"));
        Assert.True(Get<UIRadioBtn>("Shop/Radiobuttons/Coins").Value);
        Game.Do("click ShopPanel");
        Assert.True(Game.Shown("Shop/ShopPanel") && !Game.Shown("Shop/CoinsPanel"));
        // Each free reward needs its alert answered and plays one video: two videos, 20 coins from
        // 0, and one ship on top of 5, giving 6.
        Game.Do("click FreeCoins", "alert right", "click FreeShips", "alert right");
        Assert.Equal(2, AdColony.VideosShown);
        Assert.Equal(20, UserProfile.GetCoins());
        Assert.Equal(6, UserProfile.GetLives());
        // Purchase requests are recorded but never paid, so the unlock and golden font stay off;
        // RestorePurchases adds no request.
        Game.Do("click BuyUnlock", "click GoldenFont", "alert right", "click RestorePurchases");
        Assert.Equal(new[] { "unlocker", "goldenfont" }, Billing.Requests);
        Assert.Equal(0, UserProfile.MaxUnlockedSpeedIndex());
        Assert.False(UserProfile.GetGoldenFontBought() || UserProfile.GetLivesDisabled());
        Game.Do("press Esc");
        Assert.True(Game.Shown("MainMenu") && !Game.Shown("Shop"));
    }
}
