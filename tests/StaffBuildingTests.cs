/*
 * Plays the staff list and window, building level-ups, storage and a staff walk through the
 * player, on a new game whose finished tutorial step is saved. Tests click named listeners, tap
 * map cells with Play.Tap, and read the message window through Message. Where a wait would be
 * long, a test sets the state directly, such as a completion time one second in the past, and then
 * steps frames with Play.Until until the game has caught up. Two tests quit and start again on the
 * same data folder, one after cutting a saved file short, to check what a reload does. Modes are
 * compared as the plain numbers 0, 6 and 7 that the game sets.
 */
using System;
using System.IO;
using System.Linq;
using LanreBex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Play;

/// <summary>
/// The staff list and window, building level-ups, storage and a staff member's walk, played through
/// the player on a save after the tutorial.
/// </summary>
public class StaffBuildingTests
{
    /// <summary>A new game with the tutorial finished.</summary>
    static Main AfterTutorial(out Player p)
    {
        // Unlike Play.AfterTutorial this saves only the flags and does not restart, so the same
        // Main keeps running; 20 frames follow the save.
        var main = Play.Start(out p);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        FlagManager.SetTutorialStep(TutorialManager.STEP_ALL_FINISHED);
        FlagManager.CheckAndSaveSync();
        p.Frames(20);
        return main;
    }

    /// <summary>A click on this very object, where several share its name.</summary>
    static void Press(Player p, GameObject go)
    {
        // Calls each IPointerClickHandler on this GameObject directly with a new PointerEventData,
        // so lookup by name plays no part; 15 frames follow.
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
        p.Frames(15);
    }

    /// <summary>The message shown, or null when the message window is closed or closing.</summary>
    static string Message(Main main) =>
        MessageWindow.state == MessageWindow.STATE_START || MessageWindow.state == MessageWindow.STATE_STOP ? main.messageText.text : null;

    static void CloseMessage(Player p)
    {
        // The click's result is not asserted, so the test goes on when no message is open.
        p.Click("messageBtn1");
        p.Frames(15);
    }

    // ---- Staff

    [Fact]
    public void StaffListOpensStaffWindowSkillNoteAndCloses()
    {
        var main = AfterTutorial(out var p);
        Click(p, "StaffBtnListener");
        Assert.Equal(MainMode.staff, main.currentMode);
        // A local scale of one is taken to mean the list is fully shown.
        Assert.Equal(Vector3.one, main.staffListParts.transform.localScale);
        Assert.Contains(p.Texts(), t => t.EndsWith(": " + TextManager.Get(42) + 35 + TextManager.Get(43)));    // the shrine maiden, locked

        Click(p, "staffListPlatePrefab(Clone)");    // the priest
        Assert.True(main.staffPlate.activeSelf);
        var window = p.Show("staffPlate");
        Assert.Contains(window, t => t.EndsWith(": " + TextManager.Get(46) + TextManager.Get(StaffManager.staffMasters[0].mog.nameIndex)));
        Assert.Contains(window, t => t.EndsWith(": " + TextManager.Get(50) + 10 + TextManager.Get(51) + TextManager.Get(54)));

        Click(p, "cmnPlate6Prefab(Clone)");    // skill 1
        Assert.True(main.smallPlate.activeSelf);
        Assert.Equal(TextManager.Get(55), main.smallPlateText.GetComponent<UnityEngine.UI.Text>().text);
        Click(p, "SmallBlockPlateListener");
        Assert.False(main.smallPlate.activeSelf);

        // Each block plate closes one layer, innermost first: the staff window, then the list,
        // which brings currentMode back to 0.
        Click(p, "StaffBlockPlateListener");
        Assert.False(main.staffPlate.activeSelf);
        Click(p, "StaffListBlockPlateListener");
        Assert.Equal(0, main.currentMode);
        Assert.False(main.staffListParts.activeSelf);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void StaffLevelUpRunsOutOrIsFinishedWithDiamonds()
    {
        var main = AfterTutorial(out var p);
        var priest = StaffManager.staffs[StaffManager.STAFF_NUMBER_KANNUSHI];
        Click(p, "StaffBtnListener");

        // The first button starts the priest's level-up; its timer reads 00 : 0 followed by one
        // digit, a wait of under ten seconds.
        Click(p, "staffListBtn1Prefab(Clone)");
        Assert.Equal(StaffInfo.IS_LEVELUP, priest.isLevelUp);
        Assert.Matches(@"^00 : 0\d$", priest.levelUpText.text);
        priest.completeDateTime = DateTime.UtcNow.AddSeconds(-1);    // its time has passed
        // Waits for both the level and button text 41, so that the game has seen the past time and
        // refreshed the list.
        Play.Until(p, () => priest.level == 2 && priest.levelUpText.text == TextManager.Get(41));

        Click(p, "staffListBtn1Prefab(Clone)");    // level 3 takes 10 s
        Click(p, "staffListBtn1Prefab(Clone)");    // while it runs: finish with diamonds?
        Assert.Equal(TextManager.Get(17), Message(main));
        // messageBtn2 accepts; the assert counts the 20 diamonds expected at the start less the 1
        // spent.
        Click(p, "messageBtn2");
        Play.Until(p, () => priest.level == 3);
        Assert.Equal(20 - 1, BaseInfoManager.diamond);
        Assert.Equal(StaffInfo.IS_NOT_LEVELUP, priest.isLevelUp);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void StaffLevelUpIsRefusedWhileLockedWithoutStonesAndAtMaxAndSpendsStones()
    {
        var main = AfterTutorial(out var p);
        Click(p, "StaffBtnListener");

        p.Call("StaffManager.OnClickStaffBtn1", "1");    // the shrine maiden opens at shrine level 35
        p.Frames(15);
        // The refusal shows text 39, and the window is closed before the next call.
        Assert.Equal(TextManager.Get(39), Message(main));
        CloseMessage(p);

        p.Call("StaffManager.UnlockByJinjaLevel", "80");    // the dog levels up with stones
        p.Frames(15);
        var dog = StaffManager.staffs[StaffManager.STAFF_NUMBER_DOG];
        p.Call("StaffManager.OnClickStaffBtn1", "2");
        p.Frames(15);
        // With no stones, text 304 is formatted with the cost of 5 and 0 owned; with 7 stones the
        // level-up then starts and leaves 7 - 5 = 2.
        Assert.Equal(string.Format(TextManager.Get(304), 5d, 0), Message(main));
        Assert.Equal(StaffInfo.IS_NOT_LEVELUP, dog.isLevelUp);
        CloseMessage(p);
        FlagManager.SetStone(7);
        p.Call("StaffManager.OnClickStaffBtn1", "2");
        Play.Until(p, () => dog.isLevelUp == StaffInfo.IS_LEVELUP);
        Assert.Equal(2, FlagManager.GetStone());

        var priest = StaffManager.staffs[StaffManager.STAFF_NUMBER_KANNUSHI];
        // Forcing the level to maxLevel gives the max-level refusal, text 45, and no level-up
        // starts.
        priest.level = priest.maxLevel;
        Click(p, "staffListBtn1Prefab(Clone)");
        Assert.Equal(TextManager.Get(45), Message(main));
        Assert.Equal(StaffInfo.IS_NOT_LEVELUP, priest.isLevelUp);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void StaffIsPlacedFromTheListByATapInEditMode()
    {
        var main = AfterTutorial(out var p);
        Click(p, "StaffBtnListener");
        // The second list button selects map object 5_1_0 and switches to mode 6; the tap that
        // follows places the priest.
        Click(p, "staffListBtn2Prefab(Clone)");
        Assert.Equal(6, main.currentMode);
        Assert.Same(MapObjects.mapObjects["5_1_0"], main.selectedMapObject);

        Play.Tap(p, main, 8, 14, 1, 15);
        var priest = CharacterManager.GetChara(1);
        // The game position and the MapManager coordinates read through priest.oi must both hold
        // the tapped cell, and only one staff member is on the map.
        Assert.Equal(new Vector3(8, 14, 1), priest.gamePos);
        Assert.Equal((8f, 14f), (MapManager.xs[priest.oi], MapManager.ys[priest.oi]));
        Assert.Single(CharacterManager.GetStaffs());
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void TappedStaffLevelsUpFromTheCentrePanelAndIsRefusedAtMax()
    {
        var main = AfterTutorial(out var p);
        var priest = StaffManager.staffs[StaffManager.STAFF_NUMBER_KANNUSHI];
        // The tests find the priest at cell (12, 14, 1); the tap selects character number 1.
        Play.Tap(p, main, 12, 14, 1, 15);
        Assert.Equal(1, main.tapObjectInfo.chara.number);

        Click(p, "LevelUpBtnListener");
        Play.Until(p, () => priest.isLevelUp == StaffInfo.IS_LEVELUP);
        // A second click while the level-up runs offers to finish it with diamonds, text 17, and
        // is closed unanswered.
        Click(p, "LevelUpBtnListener");
        Assert.Equal(TextManager.Get(17), Message(main));
        CloseMessage(p);

        // isLevelUp is cleared as well as the level set to max, since a level-up still running
        // would give text 17 rather than the max-level refusal.
        priest.isLevelUp = StaffInfo.IS_NOT_LEVELUP;
        priest.level = priest.maxLevel;
        Click(p, "LevelUpBtnListener");
        Assert.Equal(TextManager.Get(45), Message(main));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void TheTutorialRefusesStaffStorageAndLevelUp()
    {
        // No tutorial flags here: each listener must show text 251 and leave the mode at 0.
        var main = Play.Start(out var p);
        // Selects the torii at (16, 20, 1), as the building tests do, before the listeners are
        // clicked.
        Play.Tap(p, main, 16, 20, 1, 15);
        foreach (var listener in new[] { "StaffBtnListener", "StorageBtnListener", "StorageBtnListener2", "LevelUpBtnListener" })
        {
            Click(p, listener);
            Assert.Equal(TextManager.Get(251), Message(main));
            Assert.Equal(0, main.currentMode);
            CloseMessage(p);
        }
        // Builder 1 still has map number 0, so the refused level-up did not take a builder.
        Assert.Equal(0, WorkerManager.workers[1].mapNumber);
        Assert.Empty(p.Errors);
    }

    // ---- Buildings

    [Fact]
    public void BuildingLevelUpSpendsCoinOrPrayerByKindAndFinishes()
    {
        var main = AfterTutorial(out var p);
        // 100 of each currency lets either cost be paid, and which one went down shows what the
        // building spent.
        BaseInfoManager.AddCoin(100);
        BaseInfoManager.AddPrayer(100);

        Play.Tap(p, main, 16, 20, 1, 15);    // the torii: coin
        Assert.Equal(2, main.tapObjectInfo.mc.pbi);
        Assert.Equal(UiManager.UI_STATE_STOP, UiManager.GetState(UiManager.TYPE_CENTER_PARTS));
        var torii = PutBuildingManager.putBuildings[2];
        // The expected cost comes from MaterialManager with the tapped object's grade instead of a
        // fixed number.
        double coinCost = MaterialManager.GetLevelUpMaterialNum(2, main.tapObjectInfo.mc.mo.mog.grade);
        Click(p, "LevelUpBtnListener");
        Play.Until(p, () => BaseInfoManager.coin == 100 - coinCost);
        Assert.Equal(100, BaseInfoManager.prayer);
        // The torii takes builder 1 and the shrine builder 2; with both busy GetWorkerNum is 0.
        Assert.Equal(1, torii.workerIndex);

        Play.Tap(p, main, 15, 9, 1, 15);    // the shrine: prayer
        Assert.Equal(1, main.tapObjectInfo.mc.pbi);
        double prayerCost = MaterialManager.GetLevelUpMaterialNum(2, main.tapObjectInfo.mc.mo.mog.grade);
        Click(p, "LevelUpBtnListener");
        Play.Until(p, () => BaseInfoManager.prayer == 100 - prayerCost);
        var shrine = PutBuildingManager.putBuildings[1];
        Assert.Equal(2, shrine.workerIndex);
        Assert.Equal(0, WorkerManager.GetWorkerNum());

        WorkerManager.workers[2].completeDateTime = DateTime.UtcNow.AddSeconds(-1);    // the shrine's time has passed
        // The shrine's own level and BaseInfoManager.shrineLv must both reach 2.
        Play.Until(p, () => shrine.level == 2 && BaseInfoManager.shrineLv == 2);

        Play.Tap(p, main, 16, 20, 1, 15);
        Click(p, "LevelUpBtnListener");    // the torii still builds: finish with diamonds?
        Assert.Equal(TextManager.Get(17), Message(main));
        Click(p, "messageBtn2");
        // Finishing with diamonds sets the torii's workerIndex back to 0, so both builders are
        // free again.
        Play.Until(p, () => torii.level == 2 && torii.workerIndex == 0);
        Assert.Equal(20 - 1, BaseInfoManager.diamond);
        Assert.Equal(2, WorkerManager.GetWorkerNum());
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void ABuilderWhoseBuildingASavedFileLostWaitsWithoutErrors()
    {
        var main = AfterTutorial(out var p);
        BaseInfoManager.AddCoin(100);
        Play.Tap(p, main, 16, 20, 1, 15);    // the torii
        Click(p, "LevelUpBtnListener");
        // Quits only once builder 1 holds slot 2, so the save has a builder pointing at the torii.
        Play.Until(p, () => PutBuildingManager.putBuildings[2].workerIndex == 1);
        p.Quit();

        // The buildings' file holds only its first two records (slot 2, the torii, is reset).
        string path = Path.Combine(Application.persistentDataPath, "pb_1.bytes");
        File.WriteAllBytes(path, File.ReadAllBytes(path).Take(2 * PutBuilding.TMP_DATA_LEN).ToArray());
        Play.Start(Application.persistentDataPath, out p);
        p.Frames(30);
        // After the reload slot 2 has mci -1 while builder 1 still names pbi 2; the test asks only
        // that this mismatch raises no errors over 30 frames.
        Assert.Equal((-1, 2), (PutBuildingManager.putBuildings[2].mci, WorkerManager.workers[1].pbi));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BuildingLevelUpIsRefusedWhenShortWithoutFreeBuilderAndAtMaxWithoutOrb()
    {
        var main = AfterTutorial(out var p);
        Play.Tap(p, main, 16, 20, 1, 15);
        var torii = PutBuildingManager.putBuildings[2];
        double cost = MaterialManager.GetLevelUpMaterialNum(2, main.tapObjectInfo.mc.mo.mog.grade);

        Click(p, "LevelUpBtnListener");
        // With no coin, the alert is the one MakeCoinAlertText builds from the cost and 0 owned.
        Assert.Equal(LevelUpBtnListener.MakeCoinAlertText(cost, 0), Message(main));
        CloseMessage(p);

        BaseInfoManager.AddCoin(100);
        foreach (var w in WorkerManager.workers.Skip(1).Take(2)) w.mapNumber = 2;    // both builders work on the other map
        Click(p, "LevelUpBtnListener");
        Assert.Equal(TextManager.Get(266), Message(main));
        CloseMessage(p);
        foreach (var w in WorkerManager.workers.Skip(1).Take(2)) (w.mapNumber, w.pbi, w.completeDateTime) = (1, 1, DateTime.UtcNow.AddHours(1));    // on the shrine
        Click(p, "LevelUpBtnListener");
        Assert.Equal(TextManager.Get(4), Message(main));    // finish one with diamonds?
        CloseMessage(p);
        // None of the three refusals took a builder or spent coin.
        Assert.Equal((0, 100d), (torii.workerIndex, BaseInfoManager.coin));

        torii.level = torii.maxLevel;
        // Adding the negated count brings the orbs to zero, so at max level the alert asks for 1
        // orb with 0 owned.
        BaseInfoManager.AddOrb(-BaseInfoManager.orb);
        Click(p, "LevelUpBtnListener");
        Assert.Equal(LevelUpBtnListener.MakeOrbAlertText(1, 0), Message(main));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void AnOrbRaisesTheShrinesMaxLevelAndTheShrineStaysInPlace()
    {
        AfterTutorial(out var p);
        BaseInfoManager.shrineLv = BaseInfoManager.shrineMaxLv = 15;
        p.Quit();
        var main = Play.Start(Application.persistentDataPath, out p);    // the save loaded: the shrine's record takes this map at its first level-up
        Play.Tap(p, main, 15, 9, 1, 15);    // a tap high on the shrine
        Assert.NotEqual(0, main.tapObjectInfo.mc.cz);

        Click(p, "LevelUpBtnListener");
        Assert.Equal(TextManager.Get(22), Message(main));
        p.Click("messageBtn2");    // a second tap while the first one saves is ignored
        Click(p, "messageBtn2");
        var shrine = PutBuildingManager.putBuildings[1];
        // The window reaching STATE_DELETED marks the orb spend as finished.
        Play.Until(p, () => MessageWindow.state == MessageWindow.STATE_DELETED);
        // The level stays 15 and only the max rises, to 15 + MAX_LEVEL_ADD, with the single orb
        // spent.
        Assert.Equal((15, 15 + MaterialManager.MAX_LEVEL_ADD), (shrine.level, shrine.maxLevel));
        Assert.Equal(0d, BaseInfoManager.orb);
        // The shrine's mci must still be the chip at (14, 8, 1), not the tapped one, and that chip
        // must hold object type 3, number 5, with cx, cy and cz all 0.
        Assert.Equal(main.GetMci(14, 8, 1), shrine.mci);
        var origin = main.mapChips[main.GetMci(14, 8, 1)];
        Assert.Equal((3, 5, 0, 0, 0), (origin.mo.type, origin.mo.number, origin.cx, origin.cy, origin.cz));    // the level-15 shrine
        Assert.Empty(p.Errors);
    }

    // ---- Storage

    [Fact]
    public void StorageOpensSwitchesTabsMarksNewItemsSeenAndCloses()
    {
        var main = AfterTutorial(out var p);
        StorageManager.AddObject(3, 24, 1, true);    // a new building in storage
        var building = StorageInfoManager.Get(3, 24);
        // The added building starts at state 1; leaving its tab must move it to 2.
        Assert.Equal(1, building.state);

        Click(p, "StorageBtnListener");
        Assert.Equal(7, main.currentMode);
        Assert.Equal(Vector3.one, main.storageParts.transform.localScale);
        // Tab clicks wait only 2 frames; tab 3's sprite reads mainicon35 while it is selected and
        // mainicon36 once tab 4 is chosen.
        Click(p, "storageTab3", 2);
        Assert.True(main.storageView3.activeSelf);
        Assert.Contains("Main/storageTab3: sprite mainicon35", p.Show("storageTab3"));
        Click(p, "storageTab4", 2);
        Assert.False(main.storageView3.activeSelf);
        Assert.True(main.storageView4.activeSelf);
        Assert.Contains("Main/storageTab3: sprite mainicon36", p.Show("storageTab3"));
        Assert.Equal(2, building.state);    // seen when its tab was left

        Click(p, "StorageCloseBtnListener");
        // Closing storage returns to mode 6, not to 0.
        Assert.Equal(6, main.currentMode);
        Assert.False(main.storageParts.activeSelf);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void StorageFromEditModeSavesTheMapFirst()
    {
        var main = AfterTutorial(out var p);
        var map = Path.Combine(Application.persistentDataPath, "map_1.bytes");
        // Deleting the map file first means its presence after the wait can only come from this
        // save.
        File.Delete(map);
        main.StartEditMode();
        // Zero frames, so the saving text 37 is read before the save completes.
        Click(p, "StorageBtnListener2", 0);
        Assert.Equal(TextManager.Get(37), main.saveText.text);
        // isWorking must also be false, so that both the save and the switch to storage are done.
        Play.Until(p, () => main.currentMode == 7 && !StorageBtnListener2.isWorking);
        Assert.True(File.Exists(map));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void ChoosingAStorageItemEntersEditModeButNotALockedOrUsedUpOne()
    {
        var main = AfterTutorial(out var p);
        StorageManager.AddObject(3, 24, 1, true);
        Click(p, "StorageBtnListener");
        // Selects the tab by calling SelectTab with its number, then waits 2 frames.
        p.Call("StorageManager.SelectTab", "4");
        p.Frames(2);
        var plates = StorageManager.storageViewContents[4];
        Press(p, plates.GetChild(plates.childCount - 1).gameObject);    // locked until shrine level 25
        Assert.Equal(7, main.currentMode);

        p.Call("StorageManager.SelectTab", "3");
        p.Frames(2);
        var building = StorageInfoManager.Get(3, 24);
        building.count = 0;    // all placed
        Click(p, "platePrefab(Clone)");
        Assert.Equal(7, main.currentMode);
        building.count = 1;
        Click(p, "platePrefab(Clone)");
        // Allows only 2 seconds of game time for the switch to mode 6 with storage closed.
        Play.Until(p, () => main.currentMode == 6 && !main.storageParts.activeSelf, 2);
        Assert.Same(MapObjects.mapObjects["3_24_0"], main.selectedMapObject);
        Assert.Same(building, main.selectedStorageInfo);
        Assert.False(main.storageParts.activeSelf);
        Assert.Empty(p.Errors);
    }

    // ---- A staff member's walk

    [Fact]
    public void WalkGoesToTheMarkerOrSaysThereIsNoRoute()
    {
        var main = AfterTutorial(out var p);
        var priest = CharacterManager.GetChara(1);
        Play.Tap(p, main, 12, 14, 1, 15);
        Click(p, "SanpoBtnListener");
        // With no walk marker on the map yet, the walk button shows text 305.
        Assert.Equal(TextManager.Get(305), Message(main));
        CloseMessage(p);

        // The walk marker (6_6), put from storage in edit mode.
        Click(p, "StorageBtnListener");
        p.Call("StorageManager.SelectTab", "4");
        p.Frames(2);
        Press(p, StorageManager.storageViewContents[4].GetChild(1).gameObject);
        Assert.Same(MapObjects.mapObjects["6_6_0"], main.selectedMapObject);
        Play.Tap(p, main, 16, 16, 1, 15);
        Assert.True(SanpoManager.isExist(16, 16, 1));
        // Back to normal mode, so the next tap selects the priest rather than placing an object.
        main.StartNormalMode();

        Play.Tap(p, main, 12, 14, 1, 15);
        Click(p, "SanpoBtnListener", 0);
        // A null message means the walk started without opening the message window.
        Assert.Null(Message(main));
        // The game position is converted to map coordinates to compare it with the marker cell.
        Play.Until(p, () => Main.GameToMap(priest.gamePos).Equals(new Vector3(16, 16, 1)));
        Assert.True(SanpoManager.isGoalPos(16, 16, 1));

        // Away from home: pulled back with message 306.
        Play.Tap(p, main, 16, 16, 1, 15);
        Click(p, "SanpoBtnListener");
        Assert.Equal(TextManager.Get(306), Message(main));
        // Right after the click the priest is back at (12, 14, 1) in game coordinates.
        Assert.Equal(new Vector3(12, 14, 1), priest.gamePos);
        Assert.Empty(p.Errors);
    }
}
