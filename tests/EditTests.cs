/*
 * Drives the game through the test player to check taps on map objects, the centre panel's buttons
 * and edit mode. Each test starts from a fresh data folder through Start, which also marks the
 * tutorial finished. A test taps a map cell, clicks listeners by name, waits with Play.Until for
 * the game to react, then reads static managers and the map-chip array. Some tests quit and start
 * again on the same folder to show that a change was saved. Every test ends by asserting that the
 * player logged no errors.
 */
using System;
using System.Linq;
using LanreBex;
using Xunit;

/// <summary>Taps on the map, the centre panel's buttons and edit mode (issue 7), through the player.</summary>
public class EditTests
{
    // The first map: the shrine (4x4x10) at (14,8,1) with pbi 1, a torii (1x1x1) at (16,20,1) with pbi 2.
    static Main Start(string dir, out Player p)
    {
        var main = Play.Start(dir, out p);
        // Set after the start so that every test begins with the tutorial already finished.
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        return main;
    }

    static string At(Main main, int x, int y, int z)
    {
        // Describes a cell as type_number_direction plus pbi, or null when empty; for example the
        // rotated torii reads "3_13_1 pbi 2".
        var mc = main.mapChips[main.GetMci(x, y, z)];
        return mc == null ? null : mc.mo.type + "_" + mc.mo.number + "_" + mc.mo.direction + " pbi " + mc.pbi;
    }

    [Fact]
    public void TappedShrineShowsItsWindowAndLevelsUpWhenTheBuilderFinishes()
    {
        var main = Start(Play.NewDir(), out var p);
        Play.Tap(p, main, 15, 9, 1, 10);
        // The tap at (15,9,1) falls inside the shrine's 4x4 footprint that begins at (14,8).
        Assert.True(main.tapObjectInfo.mc.mo.isShrine());
        Assert.Equal(UiManager.UI_STATE_STOP, UiManager.partsStateList[UiManager.TYPE_CENTER_PARTS]);

        p.Click("InfoBtnListener");
        Assert.Equal(BuildingWindow.STATE_START, BuildingWindow.state);
        // The window opens at level 1, so the label is text 48 followed by "1".
        Assert.Equal(TextManager.Get(48) + 1, BuildingWindow.levelText.text);
        p.Click("BuildingBlockPlateListener");

        var pb = PutBuildingManager.putBuildings[1];
        BaseInfoManager.SetCoin(1e6);
        BaseInfoManager.SetPrayer(1e6);
        // Read before the click, so the later drop in coin plus prayer can be compared with the
        // exact cost.
        double need = MaterialManager.GetLevelUpMaterialNum(2, main.tapObjectInfo.mc.mo.mog.grade);
        p.Click("LevelUpBtnListener");
        // Coin and prayer both start at 1e6, so a sum below 2e6 shows the cost was paid.
        Play.Until(p, () => BaseInfoManager.coin + BaseInfoManager.prayer < 2e6, 2);
        Assert.Equal(2e6 - need, BaseInfoManager.coin + BaseInfoManager.prayer);
        // The builder takes 5 s of the clock: move it on.
        Assert.Equal(1, pb.level);
        // Setting the completion time to now makes the builder finish on the next check, without
        // waiting 5 seconds.
        WorkerManager.workers[pb.workerIndex].completeDateTime = DateTime.UtcNow;
        Play.Until(p, () => pb.level == 2, 2);
        // Once the job is done, the worker index returns to 0 and the base shrine level follows
        // the building to 2.
        Assert.Equal((0, 2), (pb.workerIndex, BaseInfoManager.shrineLv));

        // A tap on nothing ends the panel.
        Play.Tap(p, main, 3, 28, 1, 10);
        // (3,28,1) holds no object, so the tap clears the tapped info and removes the centre
        // parts.
        Assert.Null(main.tapObjectInfo);
        Assert.Equal(UiManager.UI_STATE_DELETED, UiManager.partsStateList[UiManager.TYPE_CENTER_PARTS]);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void MovedAndRotatedToriiKeepsItsPbiAndIsThereAfterRestart()
    {
        string dir = Play.NewDir();
        var main = Start(dir, out var p);
        Play.Tap(p, main, 16, 20, 1, 10);
        p.Click("MoveBtnListener");
        // Mode 6 is edit mode, the same mode the storage close button leads to.
        Assert.Equal(6, main.currentMode);
        p.Click("RollBtnListener");
        // Rolling turns the torii in place from direction 0 to 1; it keeps its pbi and stays on
        // its cell.
        Assert.Equal("3_13_1 pbi 2", At(main, 16, 20, 1));
        Play.Tap(p, main, 20, 16, 1, 10);
        Assert.Null(At(main, 16, 20, 1));
        Assert.Equal("3_13_1 pbi 2", At(main, 20, 16, 1));
        // The building record's mci must follow the move, or the saved link between building and
        // cell would point at the old cell.
        Assert.Equal(main.GetMci(20, 16, 1), PutBuildingManager.putBuildings[2].mci);
        p.Click("EditCloseBtnListener");
        // Closing edit mode takes some frames before the mode is back at 0.
        Play.Until(p, () => main.currentMode == 0, 5);
        Assert.Empty(p.Errors);
        p.Quit();

        // A second start on the same folder must read the moved and rotated torii from the save.
        main = Start(dir, out p);
        Assert.Null(At(main, 16, 20, 1));
        Assert.Equal("3_13_1 pbi 2", At(main, 20, 16, 1));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void DeletedToriiGoesToStorageAndIsPutBackFromThere()
    {
        var main = Start(Play.NewDir(), out var p);
        // Counts the torii stack (type 3, number 13) in storage.
        int Count() => StorageInfoManager.Get(3, 13).count;
        int count = Count();
        // Opening and then closing storage is how these tests enter edit mode 6.
        p.Click("StorageBtnListener");
        p.Click("StorageCloseBtnListener");
        p.Click("EditDeleteBtnListener");
        // The level is set before the deletion, so the storage stack keeps 4 and the torii put
        // back later must carry it.
        PutBuildingManager.putBuildings[2].level = 4;    // kept on the storage stack
        Play.Tap(p, main, 16, 20, 1, 10);
        Play.Until(p, () => At(main, 16, 20, 1) == null, 1);
        Assert.Equal(count + 1, Count());

        p.Click("EditDeleteBtnListener");
        // This button opens storage from edit mode; once it has finished, the mode is 7.
        p.Click("StorageBtnListener2");
        Play.Until(p, () => main.currentMode == 7, 5);
        // Picking the torii plate leaves storage for placing, which puts the game back in mode 6.
        Play.Run(p, StorageManager.OnClickChipPlate(3, 13, 0, 0));
        Assert.Equal(6, main.currentMode);
        Play.Tap(p, main, 10, 20, 1, 10);
        Play.Until(p, () => At(main, 10, 20, 1) != null, 1);
        // The torii comes back facing direction 0, and its pbi may differ from the old 2, so only
        // the prefix is checked.
        Assert.StartsWith("3_13_0 pbi ", At(main, 10, 20, 1));
        // Looks up the new pbi from the placed chip to confirm the level 4 was taken off the
        // stack.
        Assert.Equal(4, PutBuildingManager.putBuildings[main.mapChips[main.GetMci(10, 20, 1)].pbi].level);
        Assert.Equal(count, Count());
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PutFromStorageIsRefusedWhereItDoesNotFitOverTheGradeLimitAndWithNoneLeft()
    {
        var main = Start(Play.NewDir(), out var p);
        var torii = StorageInfoManager.Get(3, 13);
        // Adds exactly one torii to storage, so the last tap of the test has none left to put.
        torii.Add(1, true);
        p.Click("StorageBtnListener");
        Play.Run(p, StorageManager.OnClickChipPlate(3, 13, 0, 0));
        // A shallow copy of the chip array, so later comparisons prove that no chip was added or
        // replaced.
        var before = main.mapChips.ToArray();
        // The rects are indexed x + y*32; cell (15,9) is rect 303.
        var red = MapRect.rects[15 + 9 * 32].GetComponent<UnityEngine.SpriteRenderer>();

        // The shrine's cell is occupied, so the placing marker turns red and the map stays the
        // same.
        Play.Tap(p, main, 15, 9, 1, 10);    // on the shrine: the torii's cell goes red
        Assert.Equal("rectRed", red.sprite.name);
        Assert.Equal(before, main.mapChips);

        int grade = MapObjects.mapObjects["3_13_0"].mog.grade;
        int put = PutCount.counts[grade];
        // With the grade's put count at its maximum, the put is refused, and storage still holds
        // the one torii.
        PutCount.counts[grade] = PutCount.maxNum[grade];
        Play.Tap(p, main, 10, 20, 1, 10);
        Assert.Equal(before, main.mapChips);
        Assert.Equal(1, torii.count);

        // Once the count is restored, the same tap places the torii, the marker turns white,
        // storage drops to 0 and the put count rises by one.
        PutCount.counts[grade] = put;
        Play.Tap(p, main, 10, 20, 1, 10);
        Play.Until(p, () => At(main, 10, 20, 1) != null, 1);
        Assert.Equal("rectWhite", red.sprite.name);
        Assert.StartsWith("3_13_0 pbi ", At(main, 10, 20, 1));
        Assert.Equal((0, put + 1), (torii.count, PutCount.counts[grade]));

        // Storage is empty now, so a further tap places nothing and leaves both counts as they
        // were.
        Play.Tap(p, main, 12, 20, 1, 10);
        Assert.Null(At(main, 12, 20, 1));
        Assert.Equal((0, put + 1), (torii.count, PutCount.counts[grade]));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void ShrineLevelUpInProgressSurvivesARestartAndAMapSwitch()
    {
        // The level of 75 is what unlocks map 2, which the loop below switches to.
        var p = Play.AfterTutorial(out string dir, 75);    // map 2 unlocked
        var main = EnterManager.main;
        BaseInfoManager.SetPrayer(1e6);
        Play.Tap(p, main, 15, 9, 1, 10);
        p.Click("LevelUpBtnListener");
        // A nonzero worker index shows that a builder took the level-up job.
        Play.Until(p, () => PutBuildingManager.putBuildings[1].workerIndex != 0, 2);
        int builder = PutBuildingManager.putBuildings[1].workerIndex;
        p.Quit();

        p = Play.Restart(dir);
        // Switches to map 2 and then back to 1. After each switch the worker must still point at
        // pbi 1 and the building at that worker.
        foreach (int map in new[] { 2, 1 })
        {
            Assert.True(p.Click("ConfigBtnListener"));
            p.Frames(30);
            Assert.True(p.Click("configMapBtn" + map));
            // Waits until the map number has changed and the config button has been released, then
            // gives the map some extra frames.
            Play.Until(p, () => BaseInfoManager.mapNumber == map && !ConfigWindow.isBtnPushed, 10);
            p.Frames(10);
            Assert.Equal((1, builder), (WorkerManager.workers[builder].pbi, PutBuildingManager.putBuildings[1].workerIndex));
        }
        // The job is finished only after the restart and both switches, to show the saved builder
        // can still complete it.
        WorkerManager.workers[builder].completeDateTime = DateTime.UtcNow;
        Play.Until(p, () => BaseInfoManager.shrineLv == 2, 2);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void RotatedStaffMemberTurnsWhereHeStands()
    {
        var main = Start(Play.NewDir(), out var p);
        var priest = CharacterManager.GetChara(1);
        // (12,14,1) is where the priest stands at the start.
        Play.Tap(p, main, 12, 14, 1, 10);
        p.Click("MoveBtnListener");
        p.Click("RollBtnListener");
        p.Frames(10);
        // Rolling turns the priest to direction 3. The character and its MapManager slot (oi) must
        // agree on that direction.
        Assert.Equal((3, 3), (priest.direction, MapManager.objDirections[priest.oi]));
        // The priest's position does not change: a roll turns him without moving him.
        Assert.Equal(new UnityEngine.Vector3(12, 14, 1), priest.gamePos);
        Assert.Empty(p.Errors);
    }
}
