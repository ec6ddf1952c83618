/*
 * Drives the settings, speed, daily bonus, phoenix, ad, absence, message and small windows by
 * clicking named objects through the player. It checks each window's static state field
 * (STATE_STOP while open, STATE_DELETED once closed), the texts the objects draw, and the
 * resources paid. Values that must persist are checked after Play.Restart with the same directory.
 * Click waits in Settle for the object's async listeners and for the window animation, Text and
 * Active read the player's Show output, and Printed captures what the game writes to the console.
 * The GameAdManager flags Fail and Later are reset in finally blocks so that later tests get
 * normal ads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using KanKikuchi.AudioManager;
using LanreBex;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Settings (sound, other settings, credits, links), battle speed, daily bonus, the phoenix
/// box, the ad panel, the absence window, the message window and the small window, through the player.</summary>
public class WindowTests
{
    /// <summary>Clicks NAME and runs frames until its handler's saves are done, then a window's grow or shrink.</summary>
    static void Click(Player p, string name)
    {
        // Click returns whether the object was clicked. The name is passed as the failure message,
        // so a missing object is named.
        Assert.True(p.Click(name), name);
        Settle(p, name);
    }

    static void Settle(Player p, string name)
    {
        // This collects every CmnAsyncListener on every object with that name, searched through
        // all roots and their descendants.
        var listeners = UnityEngine.GameObject.roots.SelectMany(Tree).Where(g => g.name == name)
            .SelectMany(g => g.GetComponents<CmnAsyncListener>()).ToList();
        // At most 600 frames are run while any listener is working, so a listener that stays busy
        // cannot hang the test.
        for (int i = 0; i < 600 && listeners.Any(l => l.isWorking); i++) p.Frames(1);
        p.Frames(30);
    }

    /// <summary>
    /// Yields the object itself and then each child subtree in turn, depth first.
    /// </summary>
    static System.Collections.Generic.IEnumerable<UnityEngine.GameObject> Tree(UnityEngine.GameObject go) =>
        new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Tree(go.transform.GetChild(i).gameObject)));

    /// <summary>The text drawn on the object NAME (null when it draws none).</summary>
    static string Text(Player p, string name) =>
        p.Show(name).Skip(1).Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault(l => !l.StartsWith("sprite "))?.Replace("\\n", "\n");

    /// <summary>
    /// Only a first Show line of exactly "NAME: active" counts as active; anything else reads as
    /// inactive.
    /// </summary>
    static bool Active(Player p, string name) => p.Show(name)[0] == name + ": active";

    /// <summary>What the game printed to standard output while doing a.</summary>
    static string Printed(System.Action a)
    {
        // Console.Out is restored in finally, so a failing action does not leave later output
        // redirected.
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static void OpenSettings(Player p, string sub = null)
    {
        Click(p, "ConfigBtnListener");
        // The settings window is open once its state is STATE_STOP; only then is the optional
        // sub-button clicked.
        Assert.Equal(ConfigWindow.STATE_STOP, ConfigWindow.state);
        if (sub != null) Click(p, sub);
    }

    [Fact]
    public void TutorialRefusesSettingsDailyBonusAndPhoenixAndOkCloses()
    {
        Play.Start(out var p);
        p.Frames(10);
        // The diamonds are recorded here to show that the refused windows paid nothing.
        int diamond = BaseInfoManager.diamond;
        foreach (var button in new[] { "ConfigBtnListener", "DailyBonusBtnListener", "PresentBoxBtnListener" })
        {
            // Each locked button shows the lock text with a single OK button. OK closes both the
            // message and the block plate.
            Click(p, button);
            Assert.Equal(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), Text(p, "messageText"));
            Assert.Equal(TextManager.Get(TextManager.INDEX_OK), Text(p, "messageBtn1Text"));
            Assert.False(Active(p, "messageBtn2"));
            Click(p, "messageBtn1");
            Assert.False(Active(p, "messagePlate"));
            Assert.False(Active(p, "blockPlate"));
        }
        // None of the three windows opened, so their states stay STATE_DELETED.
        Assert.Equal(ConfigWindow.STATE_DELETED, ConfigWindow.state);
        Assert.Equal(DailyWindow.STATE_DELETED, DailyWindow.state);
        Assert.Equal(HoohWindow.STATE_DELETED, HoohWindow.state);
        Assert.Equal(diamond, BaseInfoManager.diamond);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void SettingsShowPowerCoinAndPrayerAndClose()
    {
        var p = Play.AfterTutorial(out _);
        OpenSettings(p);
        Assert.True(Active(p, "configPlate") && Active(p, "configBlockPlate"));
        Assert.True(MapManager.power > 0 && MapManager.addCoin > 0 && MapManager.addPrayer > 0);
        Assert.Equal(TextManager.Get(175) + MapManager.power.ToString("N0"), Text(p, "configPowerText"));
        // The rate is multiplied by 3600 and rounded up before formatting. For example, 0.0005 ×
        // 3600 = 1.8 is shown as 2.
        Assert.Equal(TextManager.Get(176) + Math.Ceiling(3600 * MapManager.addCoin).ToString("N0"), Text(p, "configCoinText"));
        Assert.Equal(TextManager.Get(177) + Math.Ceiling(3600 * MapManager.addPrayer).ToString("N0"), Text(p, "configPrayerText"));

        // Tapping the block plate behind the window closes it.
        Click(p, "ConfigBlockPlateListener");
        Assert.Equal(ConfigWindow.STATE_DELETED, ConfigWindow.state);
        Assert.False(Active(p, "configPlate") || Active(p, "configBlockPlate"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void SoundLevelsStepWithin0To9AreSavedAndApplied()
    {
        var p = Play.AfterTutorial(out var dir);
        OpenSettings(p, "configSubBtn5");
        Assert.Equal("9", Text(p, "configBgmNumText"));
        Assert.Equal("9", Text(p, "configSeNumText"));

        // Ten decrements from 9 go one step past 0, so the display stays at "0" at the lower
        // bound.
        for (int i = 0; i < 10; i++) p.Click("configBgmDecBtn");
        Assert.Equal("0", Text(p, "configBgmNumText"));
        Assert.Equal(0f, BGMManager.Instance.BaseVolume);
        p.Click("configBgmIncBtn");
        p.Click("configSeIncBtn");    // at 9 already
        p.Click("configSeDecBtn");
        Assert.Equal("1", Text(p, "configBgmNumText"));
        Assert.Equal("8", Text(p, "configSeNumText"));
        // Volume is level / 9: BGM level 1 gives about 0.11111 and SE level 8 gives about 0.88889,
        // compared to five decimal places.
        Assert.Equal(1f / 9, BGMManager.Instance.BaseVolume, 5);
        Assert.Equal(8f / 9, SEManager.Instance.BaseVolume, 5);
        Click(p, "ConfigSoundBlockListener");
        Assert.False(Active(p, "configSoundPlate") || Active(p, "configSoundBlockPlate"));

        // The restart proves the levels were saved: both the volumes and the displayed numbers
        // come back.
        p = Play.Restart(dir);
        Assert.Equal(1f / 9, BGMManager.Instance.BaseVolume, 5);
        Assert.Equal(8f / 9, SEManager.Instance.BaseVolume, 5);
        OpenSettings(p, "configSubBtn5");
        Assert.Equal("1", Text(p, "configBgmNumText"));
        Assert.Equal("8", Text(p, "configSeNumText"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PresentGivesTenDiamondsOnceEvenAfterARestart()
    {
        var p = Play.AfterTutorial(out var dir);
        int diamond = BaseInfoManager.diamond;
        OpenSettings(p, "configSubBtn3");
        Assert.Equal(ConfigEtcWindow.STATE_STOP, ConfigEtcWindow.state);
        // The first press pays 10 diamonds with message 297. A second press shows 277 and pays
        // nothing.
        Click(p, "configEtcSubBtn1");
        Assert.Equal(diamond + 10, BaseInfoManager.diamond);
        Assert.Equal(TextManager.Get(297), Text(p, "messageText"));
        Click(p, "messageBtn1");
        Click(p, "configEtcSubBtn1");
        Assert.Equal(TextManager.Get(277), Text(p, "messageText"));
        Assert.Equal(diamond + 10, BaseInfoManager.diamond);

        // After a restart the claim is still recorded, so the present is refused and the diamonds
        // stay the same.
        p = Play.Restart(dir);
        OpenSettings(p, "configSubBtn3");
        Click(p, "configEtcSubBtn1");
        Assert.Equal(TextManager.Get(277), Text(p, "messageText"));
        Assert.Equal(diamond + 10, BaseInfoManager.diamond);
        Click(p, "messageBtn1");
        Click(p, "ConfigEtcBlockPlateListener");
        Assert.False(Active(p, "configEtcPlate") || Active(p, "configEtcBlockPlate"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void RepairBuildersReleasesAStuckBuilderAndSavesIt()
    {
        var p = Play.AfterTutorial(out var dir);
        var stuck = WorkerManager.workers[1];
        // A nonzero unlock marks builder 1 as available.
        Assert.NotEqual(0, stuck.unlock);
        stuck.mapNumber = 1;    // busy, with no building
        stuck.pbi = 0;
        // The free builder count is taken before the repair. After it, BaseInfoManager.worker is
        // one higher because the stuck builder is released.
        int free = WorkerManager.GetWorkerNum();
        OpenSettings(p, "configSubBtn3");
        Click(p, "configEtcSubBtn2");
        Assert.Equal(TextManager.Get(276), Text(p, "messageText"));
        Assert.Equal(0, stuck.mapNumber);
        Assert.Equal(free + 1, BaseInfoManager.worker);

        p = Play.Restart(dir);
        Assert.Equal(0, WorkerManager.workers[1].mapNumber);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void LanguageIsSavedQuitsAndTheNextStartSpeaksIt()
    {
        var p = Play.AfterTutorial(out var dir);
        // The game starts in LANG_CN here; the language button switches to LANG_EN.
        Assert.Equal(TextManager.LANG_CN, TextManager.selectedLang);
        OpenSettings(p, "configSubBtn3");
        Click(p, "configEtcLangBtn1");
        Assert.Equal(TextManager.Get(293), Text(p, "messageText"));
        Assert.Equal(TextManager.LANG_CN, TextManager.selectedLang);    // not before the restart
        // Confirming the language message prints "Application.Quit", which Printed captures from
        // standard output.
        Assert.Contains("Application.Quit", Printed(() => Click(p, "messageBtn1")));

        p = Play.Restart(dir);
        Assert.Equal(TextManager.LANG_EN, TextManager.selectedLang);
        // After the restart, the speed sub-button text comes from the English table.
        Assert.Equal(TextManager.enTexts[294], Text(p, "configSpeedSubBtn1Text"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void LicenseReviewAndPolicyLinksOpen()
    {
        var p = Play.AfterTutorial(out _);
        OpenSettings(p);
        // Each link is captured separately, so each assertion sees only its own click's output.
        string review = Printed(() => Click(p, "configSubBtn1"));
        string policy = Printed(() => Click(p, "configPolicyBtn"));
        Click(p, "configSubBtn3");
        string license = Printed(() => Click(p, "configEtcSubBtn3"));

        // The review link is text 191 formatted with the Android app id and printed after "OpenURL
        // ".
        Assert.Contains("OpenURL " + string.Format(TextManager.Get(191), ReviewManager.APP_ID_ANDROID), review);
        Assert.Contains("OpenURL " + TextManager.Get(193), license);
        Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity.ShowPP()", policy);    // the Android activity's page
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void CreditsOpenScrollAreaTapAndClose()
    {
        var p = Play.AfterTutorial(out _);
        var main = EnterManager.main;
        OpenSettings(p, "configSubBtn4");
        Assert.Equal(CreditWindow.STATE_STOP, CreditWindow.state);
        Assert.True(Active(p, "creditParts") && Active(p, "creditBlockPlate") && Active(p, "creditView"));
        var view = main.creditView.GetComponent<UnityEngine.RectTransform>();
        var content = main.creditView.transform.Find("Viewport/Content").GetComponent<UnityEngine.RectTransform>();
        // The content is 750 tall. A local y of view height − 750 places it at its start.
        Assert.Equal(750f, content.sizeDelta.y);
        Assert.Equal(view.sizeDelta.y - 750f, content.localPosition.y);    // scrolled to its start

        // After Trim the output must equal this single line, so the tap plays SE key 6 and prints
        // nothing else.
        Assert.Equal("[SE] play " + Main.seKeys[6], Printed(() => p.Click("CreditTapListener")).Trim());
        Click(p, "CreditCloseBtnListener");
        Assert.Equal(CreditWindow.STATE_DELETED, CreditWindow.state);
        Assert.False(Active(p, "creditParts") || Active(p, "creditBlockPlate"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BattleSpeedIsSavedAndApplied()
    {
        var p = Play.AfterTutorial(out var dir);
        var main = EnterManager.main;
        // The speed starts at 1; sub-button 3 sets 6 and saves it.
        Assert.Equal(1, main.battleSpeed);
        Click(p, "SpeedBtnListener");
        Assert.Equal(ConfigSpeedWindow.STATE_STOP, ConfigSpeedWindow.state);
        Click(p, "configSpeedSubBtn3");
        Assert.Equal(6, main.battleSpeed);
        Assert.Equal("X6", Text(p, "speedBtnText"));
        Assert.False(Active(p, "configSpeedPlate") || Active(p, "configSpeedBlockPlate"));

        p = Play.Restart(dir);
        main = EnterManager.main;
        Assert.Equal(6, main.battleSpeed);
        Assert.Equal("X6", Text(p, "speedBtnText"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void TenTimesSpeedIsRefusedUntilBought()
    {
        var p = Play.AfterTutorial(out _);
        var main = EnterManager.main;
        Click(p, "SpeedBtnListener");
        Click(p, "configSpeedSubBtn4");
        Assert.Equal(TextManager.Get(320), Text(p, "messageText"));
        Assert.Equal(1, main.battleSpeed);
        // The refused choice leaves the speed window open and the speed unchanged.
        Assert.Equal(ConfigSpeedWindow.STATE_STOP, ConfigSpeedWindow.state);    // still open
        Click(p, "messageBtn1");

        try
        {
            PurchaseManager.Init(main);    // as the shop does when it opens
            // The next purchase is made to complete, so the shop click below buys the 10x speed.
            StandInStore.CompleteNextPurchase();
            // The shop handler is called by name with the item number as a string, as the shop's
            // own button does.
            p.Call("ShopManager.OnClickShopBtn", ShopManager.ITEM_NUMBER_SPEED_10.ToString());
            p.Frames(5);
            Assert.True(FlagManager.isSpeed10());
        }
        finally
        {
            // This runs even if an assertion fails, so the store state set here does not carry
            // into other tests.
            StandInStore.Own(null);
        }
        // Dismisses the message left by the purchase before the speed window is opened again.
        Click(p, "messageBtn1");
        Click(p, "SpeedBtnListener");
        Click(p, "configSpeedSubBtn4");
        Assert.Equal(10, main.battleSpeed);
        Assert.Equal("X10", Text(p, "speedBtnText"));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void DailyBonusOnceAUtcDayThenAgainNextDayDoubledAfterAnAd()
    {
        var p = Play.AfterTutorial(out var dir);
        int orb = BaseInfoManager.orb, diamond = BaseInfoManager.diamond;
        Click(p, "DailyBonusBtnListener");
        // The daily bonus is 1 orb and 2 diamonds, shown between texts 162, 163 and 164.
        Assert.Equal(TextManager.Get(162) + "1" + TextManager.Get(163) + "2" + TextManager.Get(164), Text(p, "dailyText2"));
        Assert.Equal(TextManager.Get(165), Text(p, "dailyBtnText"));
        Click(p, "dailyBtn");
        Assert.Equal((orb + 1, diamond + 2), (BaseInfoManager.orb, BaseInfoManager.diamond));
        Assert.False(Active(p, "dailyPlate"));

        // The same day, even after a restart: both buttons only close.
        p = Play.Restart(dir);
        // Both the plain button and the ad button only close the window for the day already taken.
        foreach (var button in new[] { "dailyBtn", "newBtn" })
        {
            Click(p, "DailyBonusBtnListener");
            Assert.Equal(TextManager.Get(166), Text(p, "dailyBtnText"));
            Click(p, button);
            Assert.False(Active(p, "dailyPlate"));
        }
        Assert.Equal((orb + 1, diamond + 2), (BaseInfoManager.orb, BaseInfoManager.diamond));

        // Collected a second before today's UTC midnight: open again; the ad pays double.
        BaseInfoManager.SetLastDailyTime(DateTime.UtcNow.Date.AddSeconds(-1));
        Click(p, "DailyBonusBtnListener");
        Assert.Equal(TextManager.Get(165), Text(p, "dailyBtnText"));
        Click(p, "newBtn");
        Assert.Equal((orb + 3, diamond + 6), (BaseInfoManager.orb, BaseInfoManager.diamond));
        Assert.Equal(DateTime.UtcNow.Date, BaseInfoManager.lastDailyTime.Date);
        Assert.Empty(p.Errors);

        // A video that ends after the window has saved and closed: its reward is saved too.
        BaseInfoManager.SetLastDailyTime(DateTime.UtcNow.Date.AddSeconds(-1));
        // Later holds the ad result until Pending is called, so the reward arrives after the
        // window has closed.
        GameAdManager.Later = true;
        try
        {
            Click(p, "DailyBonusBtnListener");
            Click(p, "newBtn");
            Assert.False(Active(p, "dailyPlate"));
            GameAdManager.Pending();
            p.Frames(30);
        }
        finally
        {
            GameAdManager.Later = false;
        }
        p = Play.Restart(dir);
        // After the restart the totals are +5 and +10: the earlier +3 and +6 plus the late doubled
        // +2 and +4, which were saved.
        Assert.Equal((orb + 5, diamond + 10), (BaseInfoManager.orb, BaseInfoManager.diamond));
        Assert.Equal(DateTime.UtcNow.Date, BaseInfoManager.lastDailyTime.Date);
    }

    [Fact]
    public void FailedAdsPayNothingInDailyAndPhoenixAndTheNormalRewardInAbsence()
    {
        var p = Play.AfterTutorial(out _);
        int orb = BaseInfoManager.orb, diamond = BaseInfoManager.diamond;
        // Every ad fails while Fail is set.
        GameAdManager.Fail = true;
        try
        {
            Click(p, "DailyBonusBtnListener");
            Click(p, "newBtn");
            Click(p, "PresentBoxBtnListener");
            PaysNothing(p, "hoohBtn3");
            // The last time is set an hour back and resuming the app opens the absence window.
            BaseInfoManager.SetLastTime(DateTime.UtcNow.AddHours(-1));
            p.Pause(false);    // back in the app
            p.Frames(30);
            Assert.Equal(AbsenceWindow.STATE_STOP, AbsenceWindow.state);
            // A failed ad in the absence window still pays the normal shown amount.
            Pays(p, "absenceBtn2", AbsenceWindow.addCoinPre, AbsenceWindow.addPrayerPre);
        }
        finally
        {
            GameAdManager.Fail = false;
        }
        Assert.Equal((orb, diamond), (BaseInfoManager.orb, BaseInfoManager.diamond));
        // The failed phoenix ad did not count as a use.
        Assert.Equal(0, FlagManager.GetHoohCount());
        Assert.False(Active(p, "dailyPlate") || Active(p, "hoohPlate") || Active(p, "absencePlate"));

        // The failed daily ad did not use up the day.
        Click(p, "DailyBonusBtnListener");    // still today's to take
        Assert.Equal(TextManager.Get(165), Text(p, "dailyBtnText"));
        Assert.Empty(p.Errors);
    }

    /// <summary>Coin and prayer also come in as the game runs: they are compared across the click alone.</summary>
    static void PaysNothing(Player p, string button)
    {
        double coin = BaseInfoManager.coin, prayer = BaseInfoManager.prayer;
        Assert.True(p.Click(button));
        // Coin and prayer are compared right after the click and before Settle runs frames,
        // because running frames adds income.
        Assert.Equal((coin, prayer), (BaseInfoManager.coin, BaseInfoManager.prayer));
        Settle(p, button);
    }

    [Fact]
    public void PhoenixPaysAfterAnAdThenWaitsAndKeepsItsCountAndCooldown()
    {
        var p = Play.AfterTutorial(out var dir);
        // This is the phoenix reward for a count of 0, the one the first claim pays.
        double addCoin = MaterialManager.GetHoohCoin(0), addPrayer = MaterialManager.GetHoohPrayer(0);
        Click(p, "PresentBoxBtnListener");
        PaysNothing(p, "hoohBtn1");    // no, thanks
        Assert.False(Active(p, "hoohPlate"));
        Assert.Equal(0, FlagManager.GetHoohCount());
        Click(p, "PresentBoxBtnListener");
        Assert.Equal(HoohWindow.STATE_STOP, HoohWindow.state);
        Assert.Equal(TextManager.Get(168) + addCoin.ToString("N0") + TextManager.Get(169) + addPrayer.ToString("N0") + TextManager.Get(170), Text(p, "hoohText2"));
        Pays(p, "hoohBtn3", addCoin, addPrayer);
        Assert.Equal(1, FlagManager.GetHoohCount());
        Assert.False(Active(p, "hoohPlate"));

        Click(p, "PresentBoxBtnListener");
        // Once claimed, the button shows text INDEX_HOOH_NEXT_TIME followed by an hh:mm:ss
        // countdown, and the window stays closed.
        Assert.Matches("^" + Regex.Escape(TextManager.Get(TextManager.INDEX_HOOH_NEXT_TIME)) + @"\d\d:\d\d:\d\d$", Text(p, "messageText"));
        Assert.Equal(HoohWindow.STATE_DELETED, HoohWindow.state);

        p = Play.Restart(dir);
        Assert.Equal(1, FlagManager.GetHoohCount());
        // After the restart, the count of 1 and a wait of 1 to 240 seconds are still in force.
        Assert.InRange(HoohWindow.GetHoohWait(), 1, 240);
        Click(p, "PresentBoxBtnListener");
        Assert.StartsWith(TextManager.Get(TextManager.INDEX_HOOH_NEXT_TIME), Text(p, "messageText"));
        Assert.Empty(p.Errors);
    }

    /// <summary>The button pays coin and prayer at once (measured across the click alone), then the window closes.</summary>
    static void Pays(Player p, string button, double addCoin, double addPrayer)
    {
        double coin = BaseInfoManager.coin, prayer = BaseInfoManager.prayer;
        Assert.True(p.Click(button));
        Assert.Equal((coin + addCoin, prayer + addPrayer), (BaseInfoManager.coin, BaseInfoManager.prayer));
        Settle(p, button);
    }

    [Fact]
    public void PhoenixCooldownGrowsWithTheCountAndEndsAtUtcMidnight()
    {
        var p = Play.AfterTutorial(out _);
        // This is the number of seconds from now to the next UTC midnight.
        double toMidnight = (DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
        Assert.Equal(0, HoohWindow.GetHoohWait());    // the first is free

        TimeManager.SetLastHooh(DateTime.UtcNow);
        FlagManager.SetHoohCount(10);
        // A count of 10 waits about an hour unless midnight comes sooner. The ranges allow 10
        // seconds of drift.
        Assert.InRange(HoohWindow.GetHoohWait(), Math.Min(3590, toMidnight - 10), Math.Min(3600, toMidnight));
        FlagManager.SetHoohCount(50);    // past the table: a day, cut at midnight
        Assert.InRange(HoohWindow.GetHoohWait(), toMidnight - 10, toMidnight);

        // A last claim a day ago means the wait is over, so the window opens.
        TimeManager.SetLastHooh(DateTime.UtcNow.AddDays(-1));
        Click(p, "PresentBoxBtnListener");
        Assert.Equal(HoohWindow.STATE_STOP, HoohWindow.state);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void AdPanelShowsPaysCountsDownAndCloses()
    {
        var p = Play.AfterTutorial(out string dir);
        // The ad panel's component is found on the root object named ShowAdVideo.
        var ad = UnityEngine.GameObject.roots.First(g => g.name == "ShowAdVideo").GetComponent<ShowAdVideo>();
        Assert.True(Active(p, "Watchprint"));    // no wait pending

        // Opening the panel disables the main button and enables the watch button, because no wait
        // is pending.
        p.Call("ShowAdVideo.onShowUi");
        p.Frames(2);
        Assert.True(Active(p, "NewUi"));
        Assert.False(ad.mainBtn.enabled);
        Assert.Equal("（15分钟一次）", Text(p, "TimeInfo"));
        Assert.Equal("观看广告可以获得1个【钻石】", Text(p, "UiInfo"));
        Assert.True(ad.btn.enabled);

        // A wait that ends in 2 s counts down each second, then frees the button.
        UnityEngine.PlayerPrefs.SetInt("fishTime", ad.GetTimeStamp() + 2);
        p.Call("ShowAdVideo.onShowUi");
        Assert.Equal("剩余时间：0:02", Text(p, "TimeInfo"));
        Assert.False(ad.btn.enabled);
        Assert.True(Active(p, "obj"));
        Assert.False(Active(p, "Watchprint"));
        // Two runs of 65 frames take the countdown from 0:02 to 0:01 and then past zero. At that
        // point fishTime is reset to 0 and the button is freed.
        p.Frames(65);
        Assert.Equal("剩余时间：0:01", Text(p, "TimeInfo"));
        p.Frames(65);
        Assert.Equal("（15分钟一次）", Text(p, "TimeInfo"));
        Assert.True(ad.btn.enabled);
        Assert.False(Active(p, "obj"));
        Assert.True(Active(p, "Watchprint"));
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("fishTime"));

        // The button shows a video: a failed one pays nothing; a watched one pays a diamond, saved,
        // and starts the 15-minute wait.
        int diamond = BaseInfoManager.diamond;
        GameAdManager.Fail = true;
        // Fail is set only around this one call and cleared right after.
        p.Call("ShowAdVideo.onBtnClick");
        GameAdManager.Fail = false;
        p.Frames(10);
        // The failed video pays nothing and leaves fishTime at 0, so no wait starts.
        Assert.Equal((diamond, 0), (BaseInfoManager.diamond, UnityEngine.PlayerPrefs.GetInt("fishTime")));
        p.Call("ShowAdVideo.onBtnClick");
        p.Frames(65);
        Assert.Equal(diamond + 1, BaseInfoManager.diamond);
        // One tick after a watched video, the countdown shows the new wait and the button is
        // disabled.
        Assert.Equal("剩余时间：14:59", Text(p, "TimeInfo"));
        Assert.False(ad.btn.enabled);

        p.Call("ShowAdVideo.onCloseUi");
        Assert.False(Active(p, "NewUi"));
        Assert.True(ad.mainBtn.enabled);
        Assert.Empty(p.Errors);
        // The restart shows that the diamond was saved.
        Play.Restart(dir);
        Assert.Equal(diamond + 1, BaseInfoManager.diamond);
    }

    [Fact]
    public void AbsenceWindowPaysByEachOfItsThreeButtons()
    {
        var p = Play.AfterTutorial(out var dir);
        BaseInfoManager.SetLastTime(DateTime.UtcNow.AddHours(-1));
        // The backdated last time is saved synchronously so that the restart sees an hour's
        // absence.
        BaseInfoManager.CheckAndSaveSync();

        p = Play.Restart(dir);    // an hour away
        p.Frames(10);
        double c = AbsenceWindow.addCoinPre, pr = AbsenceWindow.addPrayerPre;
        // The reward falls between what 3600 and 3610 seconds pay, which allows for the time
        // startup takes.
        Assert.InRange(c, MaterialManager.GetAbsenceCoin(3600), MaterialManager.GetAbsenceCoin(3610));
        Assert.InRange(pr, MaterialManager.GetAbsencePrayer(3600), MaterialManager.GetAbsencePrayer(3610));
        Assert.Equal(AbsenceWindow.STATE_STOP, AbsenceWindow.state);
        Assert.Equal(TextManager.Get(155) + c.ToString("N0") + TextManager.Get(156) + pr.ToString("N0") + TextManager.Get(157), Text(p, "absenceText2"));
        Pays(p, "absenceBtn1", c, pr);
        Assert.False(Active(p, "absencePlate") || Active(p, "blockPlate"));

        // Away again: the ad doubles it; then the third button pays what is shown.
        foreach (var (button, times) in new[] { ("absenceBtn2", 2), ("absenceBtn3", 1) })
        {
            // Each round backdates the last time by an hour and resumes the app, which reopens the
            // absence window.
            BaseInfoManager.SetLastTime(DateTime.UtcNow.AddHours(-1));
            p.Pause(false);
            p.Frames(30);
            // times scales the shown amount: the ad button pays double and the third button pays
            // it as shown.
            Pays(p, button, times * AbsenceWindow.addCoinPre, times * AbsenceWindow.addPrayerPre);
            Assert.False(Active(p, "absencePlate"));
        }
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void MessageWindowNoClosesAndBuyDiamondsOpensTheShop()
    {
        var p = Play.AfterTutorial(out _);
        // A yes/no question from settings (clear map 1): the cancel button only closes it.
        OpenSettings(p);
        // Clearing map 1 asks a question with Cancel on button 1 and OK on button 2.
        Click(p, "configInitMapBtn1");
        Assert.Equal(string.Format(TextManager.Get(269), 1), Text(p, "messageText"));
        Assert.Equal(TextManager.Get(TextManager.INDEX_CANCEL), Text(p, "messageBtn1Text"));
        Assert.Equal(TextManager.Get(TextManager.INDEX_OK), Text(p, "messageBtn2Text"));
        Click(p, "messageBtn1");
        Assert.False(Active(p, "messagePlate"));
        Assert.Equal(ConfigWindow.STATE_STOP, ConfigWindow.state);
        Click(p, "ConfigBlockPlateListener");

        // Finishing a builder's work with more diamonds than held: the buy question; no, then yes.
        int diamond = BaseInfoManager.diamond;
        var worker = WorkerManager.workers[1];
        foreach (var answer in new[] { "messageBtn1", "messageBtn2" })
        {
            // A message asks to finish builder 1's work for one diamond more than is held.
            MessageWindow.Disp(TextManager.Get(4), TextManager.Get(8), MessageWindow.OnClickCancelBtn,
                TextManager.Get(7), MessageWindow.OnClickDiamondBtn, diamond + 1, worker);
            // Choosing the diamond button with too few diamonds replaces the message with the
            // short-diamond question.
            Click(p, "messageBtn2");
            Assert.Equal(TextManager.Get(TextManager.INDEX_SHORT_DIAMOND), Text(p, "messageText"));
            Assert.Equal(TextManager.Get(TextManager.INDEX_NO), Text(p, "messageBtn1Text"));
            Assert.Equal(TextManager.Get(TextManager.INDEX_YES), Text(p, "messageBtn2Text"));
            // The shop stays closed until the answer is given.
            Assert.Equal(ShopManager.STATE_DELETED, ShopManager.state);
            Click(p, answer);
            Assert.False(Active(p, "messagePlate"));
        }
        // Only the yes answer opened the shop. No diamonds were spent and the builder's completion
        // time is still DateTime.MaxValue.
        Assert.Equal(ShopManager.STATE_STOP, ShopManager.state);
        Assert.Equal(diamond, BaseInfoManager.diamond);
        Assert.Equal(DateTime.MaxValue.ToUniversalTime(), worker.completeDateTime);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void SmallWindowShowsASkillNoteAndClosesOnTap()
    {
        var p = Play.AfterTutorial(out _);
        p.Call("StaffWindow.OnClickSkillPlate", "55");    // what a staff member's skill plate calls
        p.Frames(15);
        Assert.Equal(SmallWindow.STATE_STOP, SmallWindow.state);
        Assert.Equal(TextManager.Get(55), Text(p, "smallPlateText"));
        Assert.True(Active(p, "smallPlate") && Active(p, "smallBlockPlate"));
        // Tapping the block plate closes the small window and sets its state to STATE_DELETED.
        Click(p, "SmallBlockPlateListener");
        Assert.Equal(SmallWindow.STATE_DELETED, SmallWindow.state);
        Assert.False(Active(p, "smallPlate") || Active(p, "smallBlockPlate"));
        Assert.Empty(p.Errors);
    }
}
