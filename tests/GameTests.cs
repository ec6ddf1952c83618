/*
 * Starts the main game through the test player and checks what a new game shows, what a second
 * start loads back and how objects are put on and removed from the map. It also covers the UI
 * parts each mode shows and a battle started from its button. Digits reads a panel's number
 * sprites from the player's text dump, and Chips lists every occupied cell, so two game states can
 * be compared as plain lists. Restart tests save explicitly, quit, then start again on the same
 * folder.
 */
using System.Collections.Generic;
using System.Linq;
using LanreBex;
using Xunit;

/// <summary>Main (issue 5) through the player: a new game, a second start, the map in memory, the modes, a battle.</summary>
public class GameTests
{
    /// <summary>
    /// Keeps the dump lines that draw a numS sprite and returns the last word of each, which is the
    /// sprite name.
    /// </summary>
    static List<string> Digits(Player p, string panel) =>
        p.Show(panel).Where(l => l.Contains(": sprite numS")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).ToList();

    static List<string> Chips(Main main) =>
        main.mapChips.Select((mc, i) => mc == null ? null : i + " " + mc.mo.type + "_" + mc.mo.number + "_" + mc.mo.direction + " " + mc.pbi).Where(s => s != null).ToList();

    [Fact]
    public void NewGameShowsDefaultHudAndWorshipersArrive()
    {
        var main = Play.Start(out var p);

        // numS + colour offset + digit: level white (0), orb green (36), diamond blue (48).
        Assert.Equal(new[] { "numS1" }, Digits(p, "levelPanel"));
        // Following the offsets above: the orb count 1 draws as 36 + 1 = numS37.
        Assert.Equal(new[] { "numS37" }, Digits(p, "orbPanel"));
        // The diamond count 20 draws as 48+2 and 48+0.
        Assert.Equal(new[] { "numS50", "numS48" }, Digits(p, "diamondPanel"));
        Assert.Equal(0, main.currentMode);
        Assert.False(main.buildingBlockPlate.activeSelf || main.configSpeedBlockPlate.activeSelf);    // the windows' backdrops

        int coming = WorshiperManager.comingCount;
        Play.Until(p, () => WorshiperManager.comingCount > coming, 60);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void SecondStartLoadsWhatTheFirstSaved()
    {
        string dir = Play.NewDir();
        var main = Play.Start(dir, out var p);
        // Each value is saved by its own call before the quit: base info, flags, the map with the
        // camera position. The restart then has all of them to read.
        BaseInfoManager.AddLevel(2);
        BaseInfoManager.SetDiamond(7);
        Play.Run(p, BaseInfoManager.CheckAndSave());
        FlagManager.SetTutorialStep(TutorialManager.STEP_2_3);
        FlagManager.CheckAndSaveSync();
        StorageInfoManager.Get(4, 1).Add(3, true);
        // Puts a tree from type 4, number 1 at (3,3,1) with pbi 0.
        main.PutMapObject(MapObjects.mapObjects["4_1_0"], 3, 3, 1, 0, 0);
        main.mainCamera.transform.position += new UnityEngine.Vector3(1f, 2f, 0f);
        Play.Run(p, MapManager.Save(main.mapChips, BaseInfoManager.mapNumber, main.mainCamera.transform.position.x, main.mainCamera.transform.position.y));
        var chips = Chips(main);
        var camera = main.mainCamera.transform.position;
        Assert.Empty(p.Errors);
        p.Quit();

        main = Play.Start(dir, out p);
        // The level rose from 1 by 2, so it draws as numS3; the diamond count 7 draws as 48 + 7 =
        // numS55.
        Assert.Equal(new[] { "numS3" }, Digits(p, "levelPanel"));
        Assert.Equal(new[] { "numS55" }, Digits(p, "diamondPanel"));
        Assert.Equal(TutorialManager.STEP_2_3, TutorialManager.tutorialStep);
        Assert.Equal(3, StorageInfoManager.Get(4, 1).count);
        Assert.Equal(chips, Chips(main));
        Assert.Equal(camera, main.mainCamera.transform.position);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PutFillsEveryCellAndRemoveClearsThemAllAndReturnsThePbi()
    {
        var main = Play.Start(out var p);
        var shrine = main.mapChips[main.GetMci(14, 8, 1)].mo;
        int Cells() => main.mapChips.Count(mc => mc != null && mc.mo == shrine);
        // A 4x4x10 object fills 160 cells, one chip per cell.
        Assert.Equal((4, 4, 10, 160), (shrine.wx, shrine.wy, shrine.wz, Cells()));

        // The far top cell is (14+3, 8+3, 1+9). Removing from any one cell clears all of the
        // object and returns its pbi, 1; a second removal finds nothing and returns 0.
        Assert.Equal(1, main.RemoveMapObject(17, 11, 10));    // its far top cell
        Assert.Equal(0, Cells());
        Assert.Equal(0, main.RemoveMapObject(17, 11, 10));

        // Puts the same shrine again at (2,3,1) with pbi 5.
        main.PutMapObject(shrine, 2, 3, 1, 0, 5);
        Assert.Equal(160, Cells());
        for (int z = 0; z < 10; z++)
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                {
                    var mc = main.mapChips[main.GetMci(2 + x, 3 + y, 1 + z)];
                    // Each chip records its offset inside the object (cx, cy, cz) and the pbi it
                    // shares with the rest.
                    Assert.Equal((x, y, z, 5), ((int)mc.cx, (int)mc.cy, (int)mc.cz, mc.pbi));
                }
        // Removal also works by cell index; (3,5,4) is an inner cell, at offset (1,2,3).
        Assert.Equal(5, main.RemoveMapObject(main.GetMci(3, 5, 4)));
        Assert.Equal(0, Cells());
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void EachModeShowsItsParts()
    {
        var main = Play.Start(out var p);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        void Expect(int mode, params int[] parts)
        {
            // Waits for the parts to animate. Every part from LEFT to BATTLE_RIGHT except the
            // centre must be stopped if listed and deleted if not, and the status parts must
            // always be stopped.
            p.Frames(20);
            Assert.Equal(mode, main.currentMode);
            for (int i = UiManager.TYPE_LEFT_PARTS; i <= UiManager.TYPE_BATTLE_RIGHT_PARTS; i++)
                if (i != UiManager.TYPE_CENTER_PARTS)
                    Assert.True(UiManager.partsStateList[i] == (parts.Contains(i) ? UiManager.UI_STATE_STOP : UiManager.UI_STATE_DELETED), "part " + i);
            Assert.Equal(UiManager.UI_STATE_STOP, UiManager.partsStateList[UiManager.TYPE_STATUS_PARTS]);
        }
        Expect(0, UiManager.TYPE_LEFT_PARTS, UiManager.TYPE_RIGHT_PARTS);

        p.Click("StorageBtnListener");
        // Storage mode 7 shows no listed parts beside the status parts, only the storage panel.
        Expect(7);
        Assert.True(main.storageParts.activeSelf);

        p.Click("StorageCloseBtnListener");
        Expect(6, UiManager.TYPE_EDIT_RIGHT_UP_PARTS, UiManager.TYPE_EDIT_LEFT_PARTS, UiManager.TYPE_EDIT_RIGHT_PARTS, UiManager.TYPE_EDIT_OP_PARTS);
        // Edit mode shows the map rects; back in mode 0 they are hidden again.
        Assert.True(MapRect.rects[0].activeSelf);

        p.Click("EditCloseBtnListener");
        Play.Until(p, () => main.currentMode == 0, 5);
        Expect(0, UiManager.TYPE_LEFT_PARTS, UiManager.TYPE_RIGHT_PARTS);
        Assert.False(MapRect.rects[0].activeSelf);

        p.Click("BattleBtnListener");
        Expect(Main.BATTLE_MODE, UiManager.TYPE_BATTLE_RIGHT_UP_PARTS, UiManager.TYPE_BATTLE_RIGHT_PARTS);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BattleFromTheButtonIsWonAtLevelOne()
    {
        var main = Play.Start(out var p);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        p.Click("BattleBtnListener");
        Assert.Equal(Main.BATTLE_MODE, main.currentMode);
        Play.Until(p, () => BattleManager.state == BattleManager.STATE_GENE_DISP_START, 120);
        // Winning the battle raises jinjaLv from 1 to 2 and opens the gene window.
        Assert.Equal(2, BaseInfoManager.jinjaLv);
        Assert.NotEqual(GeneWindow.STATE_DELETED, GeneWindow.state);    // the gene window opens on the win
        Assert.Equal(1, main.gameSpeed);
        Assert.Empty(p.Errors);
    }
}
