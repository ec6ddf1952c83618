/*
 * Checks the game's core data without battles: text lookup by language with its fallbacks, the
 * binary save files for flags, storage, stacks and workers with their checksums and backups, the
 * label action queue, the map object catalogue, a staff coin bonus, and button locks during the
 * tutorial. The save tests write under the persistent data path, then change single bytes or swap
 * files to see what a load accepts, recovers or rejects.
 */
using System;
using System.IO;
using System.Linq;
using LanreBex;
using Xunit;

/// <summary>Texts, the flag and worker save files, the map object catalogue, and names joined in issue 3.</summary>
public class CoreTests
{
    static string DataFile(string name) => Path.Combine(UnityEngine.Application.persistentDataPath, name);

    [Fact]
    public void TextManagerPicksChineseByDefaultAndFallsBack()
    {
        // The language is static and shared by all tests, so the earlier choice is restored in
        // finally.
        int before = TextManager.selectedLang;
        try
        {
            // Init with no language settles on Chinese; the later SetLang(LANG_NONE) below behaves
            // differently.
            TextManager.Init(TextManager.LANG_NONE);
            Assert.Equal(TextManager.LANG_CN, TextManager.selectedLang);
            Assert.Equal(TextManager.cnTexts[TextManager.INDEX_YES], TextManager.Get(TextManager.INDEX_YES));
            Assert.NotEqual(TextManager.enTexts[TextManager.INDEX_YES], TextManager.Get(TextManager.INDEX_YES));

            // Past the end of a shorter language: "" where Japanese has text.
            Assert.Equal("", TextManager.Get(TextManager.INDEX_SHOP_SUB_16));
            TextManager.SetLang(TextManager.LANG_JP);
            Assert.NotEqual("", TextManager.Get(TextManager.INDEX_SHOP_SUB_16));

            // No language chosen: slot 0 reads English.
            TextManager.SetLang(TextManager.LANG_NONE);
            Assert.Equal(TextManager.enTexts[TextManager.INDEX_YES], TextManager.Get(TextManager.INDEX_YES));
        }
        finally
        {
            TextManager.Init(before);
        }
    }

    [Fact]
    public void FlagsSaveAndReloadAndUseBackupWhenMainFileHasWrongLength()
    {
        Play.Start(out var p);
        // Distinct values in three flags make the round trip checkable.
        FlagManager.SetHoohCount(200);
        FlagManager.SetTutorialStep(TutorialManager.STEP_2_3);
        FlagManager.SetEventTicketM(1234);
        Play.Run(p, FlagManager.SaveToLocal());
        Assert.Equal(FlagManager.TMP_DATA_LEN, new FileInfo(DataFile("f.bytes")).Length);

        // Cleared first so the loaded values can only come from the file.
        FlagManager.Clear();
        Play.Run(p, FlagManager.LoadFromLocal());
        Assert.Equal((200, TutorialManager.STEP_2_3, 1234), (FlagManager.GetHoohCount(), FlagManager.GetTutorialStep(), FlagManager.GetEventTicketM()));

        // A short main file: the backup is read (saved again with other values first, so neither
        // the files nor the save buffer hold the backup's values).
        var backup = File.ReadAllBytes(DataFile("f_.bytes"));
        FlagManager.SetHoohCount(7);
        Play.Run(p, FlagManager.SaveToLocal());
        // The old backup goes back in and the main file is cut to 20 bytes, a wrong length, so
        // only f_ can supply the expected values.
        File.WriteAllBytes(DataFile("f_.bytes"), backup);
        File.WriteAllBytes(DataFile("f.bytes"), new byte[20]);
        FlagManager.Clear();
        Play.Run(p, FlagManager.LoadFromLocal());
        Assert.Equal((200, TutorialManager.STEP_2_3, 1234), (FlagManager.GetHoohCount(), FlagManager.GetTutorialStep(), FlagManager.GetEventTicketM()));
    }

    [Fact]
    public void TamperedFlagFileIsRejectedByChecksum()
    {
        Play.Start(out var p);
        Play.Run(p, FlagManager.SaveToLocal());
        var data = File.ReadAllBytes(DataFile("f.bytes"));
        data[9 + FlagManager.FLAG_INDEX_HOOH_COUNT] = 99;    // version(1) + checksum(8), then the flags
        File.WriteAllBytes(DataFile("f.bytes"), data);

        // A failed checksum makes the load throw, with the file's short name in the message.
        var e = Assert.ThrowsAny<Exception>(() => Play.Run(p, FlagManager.LoadFromLocal()));
        Assert.Equal("f is invalid.", e.Message);
    }

    [Fact]
    public void StorageAndStackLoadsReadTheBackupWhenAMainFileRecordFailsItsChecksum()
    {
        Play.Start(out var p);
        var tree = StorageInfoManager.Get(4, 1);
        // Three trees are added to storage type 4, number 1, then saved.
        tree.Add(3, true);
        Play.Run(p, StorageInfoManager.SaveToLocal(4));
        int count = tree.count;
        // One stack record with level 7 for type 3, number 1.
        StorageStackManager.storageStacksList[3][1] = new System.Collections.Generic.List<StorageStackInfo> { new StorageStackInfo(7, 20) };
        Play.Run(p, StorageStackManager.SaveToLocal(3, 1));

        // One byte of record 1's count (stg: 33-byte records; version, checksum, type, number,
        // count) and of the stack record's level (17 bytes: version, checksum, level).
        foreach (var (file, at) in new[] { ("stg_4.bytes", 33 + 17), ("stk_3_1.bytes", 9) })
        {
            var data = File.ReadAllBytes(DataFile(file));
            data[at] ^= 1;
            File.WriteAllBytes(DataFile(file), data);
        }
        // Count zeroed and stacks reset, so only the loads can bring the values back.
        tree.count = 0;
        StorageStackManager.Init();
        Play.Run(p, StorageInfoManager.LoadFromLocal(4));
        // Both loads recover the saved values from their backup files.
        Assert.Equal(count, tree.count);
        Assert.Equal(7, Play.Run(p, StorageStackManager.Peek(3, 1)).level);
    }

    [Fact]
    public void LabelActionBackOverwritesTheSlotBehindAndLeavesTheCursor()
    {
        var l = new Label(0) { actions = new LabelAction[LabelAction.ACTION_LIST_LEN] };
        LabelAction.Set(l, LabelAction.ACTION_POPUP, 1f);          // slot 0; the cursor at 1
        LabelAction.Reserve(-1, l, LabelAction.ACTION_DELETED);   // slot 1; the cursor at 2
        LabelAction.Back(l, LabelAction.ACTION_STOP, 0.5f);        // slot 3, behind slot 0, runs now
        // Step 3 with type STOP shows Back ran at once, and ai still at 2 shows it left the cursor
        // alone.
        Assert.Equal((3, LabelAction.ACTION_STOP, 2), (l.actionStep, l.actionType, l.ai));
        // This Reserve fills slot 2, the cursor slot, between the earlier ones and Back's.
        LabelAction.Reserve(-1, l, LabelAction.ACTION_STOP);
        Assert.Equal(new[] { LabelAction.ACTION_POPUP, LabelAction.ACTION_DELETED, LabelAction.ACTION_STOP, LabelAction.ACTION_STOP },
            l.actions.Select(a => a.type));
        Assert.Equal(0.5f, l.actions[3].wait);
    }

    [Fact]
    public void WorkerRecordsRoundTripAndTamperedRecordIsRejected()
    {
        Play.Start(out var p);
        // A fixed UTC date, so the stored binary date compares exactly after the reload.
        var done = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var w = WorkerManager.workers[2];
        w.mapNumber = 1;
        w.pbi = 5;
        w.completeDateTime = done;
        Play.Run(p, WorkerManager.SaveToLocal());
        // One 33-byte record per worker.
        Assert.Equal(WorkerManager.WORKERS_LEN * 33, new FileInfo(DataFile("wk.bytes")).Length);

        // Release and the cleared unlock make sure the values checked next come from the file.
        w.Release();
        WorkerManager.workers[1].unlock = 0;
        Play.Run(p, WorkerManager.LoadFromLocal());
        Assert.Equal((2, 1, 1, 5, done), (w.index, w.unlock, w.mapNumber, w.pbi, w.completeDateTime));
        Assert.Equal(1, WorkerManager.workers[1].unlock);

        // Record 2 finishing an hour early: its date follows version(1), checksum(8) and four ints.
        // (The date term outweighs the ints in the checksum's double: an edit of an int alone passes.)
        var data = File.ReadAllBytes(DataFile("wk.bytes"));
        // 2 * 33 + 1 + 8 + 16 = 91, where record 2's date begins.
        BitConverter.GetBytes(done.AddHours(-1).ToBinary()).CopyTo(data, 2 * 33 + 1 + 8 + 16);
        File.WriteAllBytes(DataFile("wk.bytes"), data);
        var e = Assert.ThrowsAny<Exception>(() => Play.Run(p, WorkerManager.LoadFromLocal()));
        Assert.Equal("wk is invalid.", e.Message);
    }

    [Fact]
    public void MapObjectsHoldEveryGroupAndDirection()
    {
        Play.Start(out _);
        int count = 0;
        foreach (var mog in MapObjectGroups.mapObjectGroups.Values)
        {
            // Every direction of every group has an entry keyed type_number_dir.
            for (int dir = 0; dir < mog.directionNum; dir++, count++)
            {
                var mo = MapObjects.mapObjects[mog.type + "_" + mog.number + "_" + dir];
                Assert.Same(mo, mog.mos[dir]);
                Assert.Equal((mog.type, mog.number, (byte)dir), (mo.type, mo.number, mo.direction));
            }
        }
        // The totals match, so no map object exists outside a group's directions.
        Assert.Equal(count, MapObjects.mapObjects.Count);

        // The footprints the code fixes: the shrine 4x4x10, the water mirror 1x1x4.
        var shrine = MapObjects.mapObjects["3_4_1"];
        Assert.Equal((4, 4, 10), (shrine.wx, shrine.wy, shrine.wz));
        // One collision entry per cell of the footprint: 4 * 4 * 10 = 160.
        Assert.Equal(4 * 4 * 10, shrine.collisions.Length);
        var mirror = MapObjects.mapObjects["3_38_3"];
        Assert.Equal((1, 1, 4), (mirror.wx, mirror.wy, mirror.wz));
    }

    [Fact]
    public void ShrineCoinRisesFivePercentWhenKannushiUnlocksCoin5()
    {
        Play.Start(out _);
        var shrine = MapObjectGroups.mapObjectGroups["3_4"];
        var kannushi = StaffManager.staffs[StaffManager.STAFF_NUMBER_KANNUSHI];

        kannushi.level = 99;    // skill 3 (COIN5) unlocks at 100
        // The same arguments are used before and after, so only the skill unlock changes the coin.
        double before = MaterialManager.GetCoin(shrine, 1, 3600);
        kannushi.level = 100;
        double after = MaterialManager.GetCoin(shrine, 1, 3600);

        Assert.True(before > 0);
        // Compared to 6 decimal places, since the bonus is a floating-point product.
        Assert.Equal(before * 1.05, after, 6);
    }

    [Fact]
    public void StaffAndRollButtonsRefuseUntilTutorialFinished()
    {
        var main = Play.Start(out var p);
        string locked = TextManager.Get(TextManager.INDEX_LOCK_BTN_1);
        // A fresh start has not finished the tutorial.
        Assert.NotEqual(TutorialManager.STEP_ALL_FINISHED, TutorialManager.tutorialStep);

        p.Click("StaffBtnListener");
        Assert.Equal(locked, main.messageText.text);
        Assert.NotEqual(MainMode.staff, main.currentMode);
        // Cleared between clicks, so each refusal's message is seen on its own.
        main.messageText.text = "";
        p.Click("RollBtnListener");
        Assert.Equal(locked, main.messageText.text);

        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        main.messageText.text = "";
        // After the tutorial both buttons work: no lock message, and staff mode is entered.
        p.Click("RollBtnListener");
        p.Click("StaffBtnListener");
        Assert.Equal("", main.messageText.text);
        Assert.Equal(MainMode.staff, main.currentMode);
        Assert.Empty(p.Errors);
    }
}
