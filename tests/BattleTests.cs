/*
 * Drives a scripted player through the game's battles: the battle button's start, refusal and
 * close, the win that raises the shrine level, saves and opens the gene window, losses with their
 * hints, the gene roll and placing its result, and event battles paid with free or ad tickets.
 * Each test starts a game through the Play helpers, clicks listeners by name, and advances frames
 * with Play.Until or Frames until a condition holds. Results are read straight from the game's
 * static managers. Most tests end by asserting that the player recorded no errors.
 */
using System;
using System.Linq;
using KanKikuchi.AudioManager;
using LanreBex;
using Xunit;

/// <summary>Battles from the battle button, the gene window after a win, and event battles.</summary>
public class BattleTests
{
    /// <summary>A game saved past its tutorial at the shrine level given, restarted on that save;
    /// battles at x6 (the speed window's third choice).</summary>
    static Player AfterTutorial(out string dir, int level = 1)
    {
        var p = Play.AfterTutorial(out dir, level);
        // Set before any battle starts, so every battle in these tests runs at this speed;
        // WinAtLevelOne checks that a battle starts at gameSpeed 6 and that a win drops it back to
        // 1.
        BattleManager.SetBattleSpeed(2);
        return p;
    }

    /// <summary>
    /// Drops the save directory for tests that never restart the game.
    /// </summary>
    static Player AfterTutorial(int level = 1) => AfterTutorial(out _, level);

    /// <summary>
    /// A property rather than a field, so each use reads EnterManager.main afresh, including after
    /// Play.Start is called again.
    /// </summary>
    static Main main => EnterManager.main;

    /// <summary>The message window's text, when it is shown.</summary>
    static string Message(Player p) => main.messagePlate.activeSelf ? main.messageText.text : null;

    /// <summary>
    /// Null when every enemy is ACTION_DELETED; the tests use that to mean no battle is on.
    /// </summary>
    static Character Enemy() => BattleManager.enemys.FirstOrDefault(e => e.actionType != LanreBex.Action.ACTION_DELETED);

    /// <summary>The first map's torii (on the road, at 16,20,1) levelled so that it and the shrine (25) beat the enemy.</summary>
    static void ToriiBeats(int enemyLevel, int eventNumber = 0)
    {
        // The map chip at 16,20,1 gives the torii's index into putBuildings, so the level is set
        // on the placed building itself.
        var pb = PutBuildingManager.putBuildings[main.mapChips[main.GetMci(16, 20, 1)].pbi];
        // Each torii level counts as 50 against the enemy's life, rounded up so the torii alone
        // covers it; e.g. a life of 1140 gives 1140 / 50 = 22.8, so level 23.
        pb.level = (int)Math.Ceiling(MaterialManager.GetEnemyLife(enemyLevel, eventNumber) / 50);
    }

    /// <summary>
    /// Frames until a won battle's gene window is open and the win's saves are done (they end with
    /// the battle buttons going; frames here outrun the files, which the 1.1 s level-up display covers in play).
    /// </summary>
    static void Won(Player p) => Play.Until(p, () => GeneWindow.state == GeneWindow.STATE_STOP
        && UiManager.partsStateList[UiManager.TYPE_BATTLE_RIGHT_PARTS] != UiManager.UI_STATE_STOP);

    /// <summary>
    /// Only for battles that are sure to be won: it asserts the click was handled, then waits for
    /// the whole win.
    /// </summary>
    static void Win(Player p)
    {
        Assert.True(p.Click("BattleBtnListener"));
        Won(p);
    }

    [Fact]
    public void WinAtLevelOneRaisesTheLevelSavesItAndOpensTheGeneWindow()
    {
        var p = AfterTutorial(out var dir);    // level 1, its enemy's life 75 = torii 50 + shrine 25

        // The click switches modes at once, before any frame runs, so the mode, speed and battle
        // BGM are checked straight away.
        Assert.True(p.Click("BattleBtnListener"));
        Assert.Equal(Main.BATTLE_MODE, main.currentMode);
        Assert.Equal(6, main.gameSpeed);
        Assert.Equal(Main.bgmKeys[3], BGMManager.Instance.Key);

        // After the wait the normal enemy enters at the gate, its life bar full.
        Play.Until(p, () => Enemy() != null);
        // The live enemy must be the normal-enemy slot, not an event one.
        Assert.Same(BattleManager.enemys[BattleManager.INDEX_NORMAL_ENEMY], Enemy());
        // The enemy's game position converts back to the gate's map position.
        Assert.Equal(EnterManager.mapPos, Main.GameToMap(Enemy().gamePos));
        Assert.Equal(75, BattleManager.enemyLife);
        Assert.True(main.enemyLifeBar.activeSelf);

        Won(p);
        // The win drains life to zero, raises the shrine level from 1 to 2, and leaves one level-1
        // gene waiting to be rolled.
        Assert.Equal(0, BattleManager.enemyLife);
        Assert.Equal((2, 1), (BaseInfoManager.jinjaLv, (int)BaseInfoManager.geneLevel));
        Assert.Equal(1, main.gameSpeed);
        Assert.True(main.genePlate.activeSelf);
        Assert.Equal(GeneManager.GetHelp1Str(1, 0), main.geneHelp1Text.text);
        Assert.Equal("", main.geneHelp2Text.text);    // level 1 gives a fixed result: no odds
        Assert.Empty(p.Errors);

        // Saved before the window opened: a restart keeps the level and the pending gene.
        p.Quit();
        // Restarting from the same directory reloads the save written during the win.
        Play.Start(dir, out _);
        Assert.Equal((2, 1), (BaseInfoManager.jinjaLv, (int)BaseInfoManager.geneLevel));
    }

    [Fact]
    public void WinsUnlockStorageItemsStaffAndTheSecondMapAtTheirLevels()
    {
        // One level below 75, so the next win reaches both unlock levels the test checks.
        var p = AfterTutorial(74);
        var ground = StorageInfoManager.Get(1, 2);    // unlocks at 75
        var miko = StaffManager.staffs[StaffManager.STAFF_NUMBER_MIKO];    // unlocks at 35
        Assert.Equal((0, 0), (ground.state, miko.state));

        // Makes the win certain against the level-74 enemy.
        ToriiBeats(74);
        Win(p);
        Assert.Equal(75, BaseInfoManager.jinjaLv);
        Assert.Equal(StorageInfo.STATE_NEW, ground.state);
        Assert.Equal(1, FlagManager.flags[FlagManager.FLAG_INDEX_MAP_2]);
        Assert.Equal(StaffInfo.STATE_NEW, miko.state);    // every level reached unlocks, 35 included

        Assert.Empty(p.Errors);
    }

    [Fact]
    public void LossesShowTheHintsInTurnAndReturnToNormalMode()
    {
        var p = AfterTutorial(30);    // life 3442.5 against the first map's 75
        for (int i = 0; i < 2; i++)
        {
            // The hint cycles through texts 131, 132 and 133 by the defeat count read before the
            // battle; e.g. a count of 4 gives 131 + 4 % 3 = 132.
            int hint = 131 + BattleManager.defeatCount % 3;
            Assert.True(p.Click("BattleBtnListener"));
            // Mode 0 is normal mode, so the wait ends when the loss has closed the battle.
            Play.Until(p, () => main.currentMode == 0);
            Assert.Equal(TextManager.Get(hint), Message(p));
            Assert.Equal(30, BaseInfoManager.jinjaLv);
            Assert.Null(Enemy());
            Assert.Equal(1, main.gameSpeed);
            Assert.Equal(GeneWindow.STATE_DELETED, GeneWindow.state);
            // The message is dismissed, and 30 frames let it close before the next battle.
            Assert.True(p.Click("messageBtn1"));
            p.Frames(30);
        }
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BattleRefusedDuringTheTutorialAndWithoutTheGate()
    {
        Play.Start(out var p);
        p.Frames(10);
        // A mid-tutorial step is forced, so the button gives message 252 and no battle starts.
        TutorialManager.tutorialStep = TutorialManager.STEP_2_0;
        Assert.True(p.Click("BattleBtnListener"));
        Assert.Equal(TextManager.Get(252), Message(p));
        Assert.Equal(0, main.currentMode);

        p.Click("messageBtn1");
        p.Frames(30);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        EnterManager.Remove();    // as a map without its gate
        Assert.True(p.Click("BattleBtnListener"));
        Assert.Equal(TextManager.Get(152), Message(p));
        Assert.Equal(0, main.currentMode);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void CloseButtonLeavesTheBattle()
    {
        var p = AfterTutorial();
        Assert.True(p.Click("BattleBtnListener"));
        Play.Until(p, () => Enemy() != null);

        // Closing mid-battle ends it at once: normal mode, no live enemy, speed 1 and the battle
        // BGM gone.
        Assert.True(p.Click("BattleCloseBtnListener"));
        Assert.Equal(0, main.currentMode);
        Assert.Null(Enemy());
        Assert.Equal(1, main.gameSpeed);
        Assert.NotEqual(Main.bgmKeys[3], BGMManager.Instance.Key);

        p.Frames(600);    // no battle goes on: the level stays
        Assert.Equal(1, BaseInfoManager.jinjaLv);
        Assert.Equal(GeneWindow.STATE_DELETED, GeneWindow.state);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void GeneRollStoresTheResultItsChipOpensItsWindowAndOkCloses()
    {
        var p = AfterTutorial();
        Win(p);
        var teahouse = MapObjectGroups.Get(3, 31);    // the fixed result of a level-1 gene
        int count = StorageInfoManager.Get(3, 31).count;

        Assert.True(p.Click("geneBtn4"));    // OK before the roll: nothing bound yet
        Assert.Equal(GeneWindow.STATE_STOP, GeneWindow.state);

        // geneBtn2 rolls; the wait also needs geneLevel back at 0, which shows the pending gene
        // was used up.
        Assert.True(p.Click("geneBtn2"));
        Play.Until(p, () => GeneWindow.mode == GeneWindow.GENE_MODE_RESULT && BaseInfoManager.geneLevel == 0);
        Assert.Same(teahouse, GeneWindow.resultMog);
        Assert.Equal(count + 1, StorageInfoManager.Get(3, 31).count);
        // The result chip shows the rolled object's sprite.
        Assert.Contains("Main/geneResult/selectorPrefab(Clone): sprite 3_31_0_0_0_0_0", p.Show("geneResult"));

        // Clicking the result chip opens the building window for that object.
        Assert.True(p.Click("geneResult"));
        Assert.True(main.buildingPlate.activeSelf);
        Assert.Contains(p.Texts(), t => t.StartsWith("Main/buildingPlate/") && t.EndsWith(" 18,000"));    // its coin an hour

        // OK after the roll closes the window and returns to normal mode.
        Assert.True(p.Click("geneBtn4"));
        Play.Until(p, () => GeneWindow.state == GeneWindow.STATE_DELETED);
        Assert.Equal(0, main.currentMode);
        Assert.False(main.genePlate.activeSelf);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void GenePutEntersEditModeWithTheResultAndATapPutsIt()
    {
        var p = AfterTutorial();
        Win(p);
        Assert.True(p.Click("geneBtn2"));
        Play.Until(p, () => GeneWindow.mode == GeneWindow.GENE_MODE_RESULT);
        var stored = StorageInfoManager.Get(3, 31);

        // geneBtn3 puts the result: mode 6 is entered with the rolled group's first direction
        // selected and its storage entry bound.
        Assert.True(p.Click("geneBtn3"));
        Play.Until(p, () => main.currentMode == 6);
        Assert.Same(GeneWindow.resultMog.mos[0], main.selectedMapObject);
        Assert.Same(stored, main.selectedStorageInfo);
        Assert.Null(Enemy());

        // The tap at 20,16 on the base layer places it; the wait ends when the stored count
        // reaches 0.
        Play.Tap(p, main, 20, 16, main.baseZ);
        Play.Until(p, () => stored.count == 0);
        Assert.Same(main.selectedMapObject.mog, main.mapChips[main.GetMci(20, 16, main.baseZ)].mo.mog);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void GeneOddsFollowTheEnemyLevel()
    {
        // The guaranteed grade depends on the enemy level: 12 gives N, while 4, 7 and 15 give R,
        // 50 and 150 SR, and 100 SSR.
        Assert.Equal(GeneManager.DROP_N, GeneManager.GetDropKind(12));
        Assert.Equal(new[] { GeneManager.DROP_R, GeneManager.DROP_R, GeneManager.DROP_R },
            new[] { 4, 7, 15 }.Select(l => GeneManager.GetDropKind(l)));
        Assert.Equal((GeneManager.DROP_SR, GeneManager.DROP_SSR, GeneManager.DROP_SR),
            (GeneManager.GetDropKind(50), GeneManager.GetDropKind(100), GeneManager.GetDropKind(150)));
        Assert.Equal(GeneManager.DROP_N, GeneManager.GetDropKind(100, 1));    // events: no guarantee

        // GetResult reads the loaded catalogue, so a game is started after the checks that need
        // none.
        Play.Start(out _);
        Assert.Same(MapObjectGroups.Get(3, 31), GeneManager.GetResult(1, 0));
        // 200 draws each: a level-100 roll comes out SSR every time, and a level-15 roll is never
        // N.
        for (int i = 0; i < 200; i++)
        {
            Assert.Equal(Grade.SSR, GeneManager.GetResult(100, 0).grade);
            Assert.NotEqual(Grade.N, GeneManager.GetResult(15, 0).grade);
        }
        // Odds text for an SR drop at level 50; N's share is shown as text 151 instead of a
        // percentage.
        Assert.Equal("SSR:0.5% SR:99.5% R:0% N:" + TextManager.Get(151), GeneManager.GetHelp2Str(GeneManager.DROP_SR, 50));
    }

    [Fact]
    public void EventWindowFromLevel80AndItsAdTicketOnceADay()
    {
        var p = AfterTutorial(79);
        // Below level 80 the event button shows message 307 and no window opens.
        Assert.True(p.Click("EventBtnListener"));
        Assert.Equal(TextManager.Get(307), Message(p));
        Assert.Equal(EventSelectWindow.STATE_DELETED, EventSelectWindow.state);
        p.Click("messageBtn1");

        BaseInfoManager.SetLevel(80);
        FlagManager.SetEventTicketM(0);
        // With the ad ticket cleared, the day's free ticket is present and no ad has been counted.
        Assert.Equal((1, 0), (FlagManager.GetEventTicketF(), FlagManager.GetEventMovieCount()));    // today's free ticket
        Assert.True(p.Click("EventBtnListener"));
        // Fifteen frames let the window finish opening and reach STATE_STOP.
        p.Frames(15);
        Assert.Equal(EventSelectWindow.STATE_STOP, EventSelectWindow.state);
        Assert.Equal(TextManager.Get(316) + string.Format(TextManager.Get(314), 1), main.eventSelectText1.text);
        Assert.Equal(string.Format(TextManager.Get(311), 1), main.eventSelectText2.text);
        Assert.Equal(TextManager.Get(309), main.eventSelectBtn1Text.text);

        // An ad not watched to the end gives nothing.
        GameAdManager.Fail = true;
        // The finally clause resets Fail even when the click throws, so later tests get working
        // ads.
        try { p.Click("eventSelectBtn1"); p.Frames(2); }
        finally { GameAdManager.Fail = false; }
        // A failed ad changes neither the ticket nor the count, and the window stays in MODE_PRE.
        Assert.Equal((0, 0, EventSelectWindow.MODE_PRE), (FlagManager.GetEventTicketM(), FlagManager.GetEventMovieCount(), EventSelectWindow.mode));

        p.Click("eventSelectBtn1");
        p.Frames(2);
        Assert.Equal((1, 1), (FlagManager.GetEventTicketM(), FlagManager.GetEventMovieCount()));
        Assert.Equal(TextManager.Get(310), main.eventSelectBtn1Text.text);
        Assert.Equal(string.Format(TextManager.Get(311), 2), main.eventSelectText2.text);
        p.Click("eventSelectBtn1");    // once a day
        p.Frames(2);
        Assert.Equal((1, 1), (FlagManager.GetEventTicketM(), FlagManager.GetEventMovieCount()));

        // The next UTC day: the free ticket again and another ad.
        FlagManager.SetEventTicketF(0);
        // With the last ticket time a day back, one frame restores the free ticket and resets the
        // ad count, while the held ad ticket stays at 1.
        TimeManager.SetLastEventTicket(DateTime.UtcNow.AddDays(-1));
        p.Frames(1);
        Assert.Equal((1, 0, 1), (FlagManager.GetEventTicketF(), FlagManager.GetEventMovieCount(), FlagManager.GetEventTicketM()));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void EventWinsRaiseTheEventLevelUsingTheFreeTicketFirst()
    {
        var p = AfterTutorial(80);
        FlagManager.SetEventTicketM(1);
        FlagManager.SetEventLevel(1, 1);
        ToriiBeats(2, 1);    // enough for event levels 1 and 2 (enemy levels 4 and 8: life 225, 1140)
        int stone = FlagManager.GetStone();

        Assert.True(p.Click("EventBtnListener"));
        p.Frames(15);
        // eventSelectBtn2 starts the battle at once, with event number 1 and the life of that
        // event's level 1.
        Assert.True(p.Click("eventSelectBtn2"));
        Assert.Equal((Main.BATTLE_MODE, 1), (main.currentMode, BattleManager.battleEventNumber));
        Assert.Equal(MaterialManager.GetEnemyLife(1, 1), BattleManager.enemyLife);
        Play.Until(p, () => Enemy() != null);
        Assert.Same(BattleManager.enemys[BattleManager.INDEX_EVENT_1_ENEMY], Enemy());
        Assert.False(main.eventSelectPlate.activeSelf);

        Won(p);
        // The free ticket is spent before the ad ticket, the event level rises to 2, 15 stones are
        // paid, and the shrine level stays at 80.
        Assert.Equal((2, 0, 1), (FlagManager.GetEventLevel(1), FlagManager.GetEventTicketF(), FlagManager.GetEventTicketM()));
        Assert.Equal((stone + 15, 80), (FlagManager.GetStone(), BaseInfoManager.jinjaLv));
        Assert.Equal(string.Format(TextManager.Get(319), 15), main.geneHelp1Text.text);
        // The pending gene holds event 1; rolling it clears the number to 0.
        Assert.Equal(1, FlagManager.GetGeneEventNumber());
        p.Click("geneBtn2");
        Play.Until(p, () => GeneWindow.mode == GeneWindow.GENE_MODE_RESULT && FlagManager.GetGeneEventNumber() == 0);
        p.Click("geneBtn4");
        Play.Until(p, () => GeneWindow.state == GeneWindow.STATE_DELETED);

        // The second: the ad ticket.
        Assert.True(p.Click("EventBtnListener"));
        p.Frames(15);
        // The window now reads event level 2.
        Assert.Equal(TextManager.Get(316) + string.Format(TextManager.Get(314), 2), main.eventSelectText1.text);
        Assert.True(p.Click("eventSelectBtn2"));
        Won(p);
        // The second win spends the ad ticket, leaving none of either.
        Assert.Equal((3, 0, 0), (FlagManager.GetEventLevel(1), FlagManager.GetEventTicketF(), FlagManager.GetEventTicketM()));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void EventStartRefusedWithoutTicketsAndPastLevel100()
    {
        var p = AfterTutorial(80);
        FlagManager.SetEventTicketF(0);
        FlagManager.SetEventTicketM(0);
        Assert.True(p.Click("EventBtnListener"));
        p.Frames(15);
        Assert.True(p.Click("eventSelectBtn2"));
        // With no tickets the message is text 312 followed by an hh:mm:ss countdown.
        Assert.Matches("^" + System.Text.RegularExpressions.Regex.Escape(TextManager.Get(312)) + @"\d\d:\d\d:\d\d$", Message(p));
        Assert.Equal(0, main.currentMode);
        p.Click("messageBtn1");
        p.Frames(30);

        FlagManager.SetEventTicketM(1);
        // Past level 100 the window shows text 315 and the start is refused with message 313.
        FlagManager.SetEventLevel(1, 101);
        Assert.True(p.Click("EventBtnListener"));
        p.Frames(15);
        Assert.Equal(TextManager.Get(316) + TextManager.Get(315), main.eventSelectText1.text);
        Assert.True(p.Click("eventSelectBtn2"));
        Assert.Equal(TextManager.Get(313), Message(p));
        Assert.Equal(0, main.currentMode);
        p.Click("messageBtn1");
        p.Frames(30);

        FlagManager.SetEventLevel(1, 100);    // the last level still starts
        Assert.True(p.Click("EventBtnListener"));
        p.Frames(15);
        Assert.True(p.Click("eventSelectBtn2"));
        Assert.Equal(Main.BATTLE_MODE, main.currentMode);
        Assert.Equal(1, FlagManager.GetEventTicketM());    // a ticket goes only with a win
        Assert.Empty(p.Errors);
    }
}
