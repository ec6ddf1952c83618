/*
 * Checks edit mode and map handling on a save past the tutorial, driven through the test player.
 * AfterTutorial gives a game at a chosen level, so the objects that unlock with that level are
 * available. EditMode, DeleteAt and ResetMap chain button clicks in the order the UI needs. The
 * tests check what may be put or moved where, how the HUD power and storage plates redraw, and
 * what a map reset returns to the ground and to storage. They also cover the pinch zoom and the
 * camera a refused map saves. Some tests restart on the same folder or read the map file to prove
 * the result was saved.
 */
using System;
using System.IO;
using System.Linq;
using LanreBex;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Edit mode and the map on a save past the tutorial (issues 13 and 18): what may be put or moved where, what the
/// HUD and storage show, the map reset's terrain, the zoom, the repair's camera.
/// </summary>
public class MapEditTests
{
    static Main AfterTutorial(out Player p, out string dir, int level = 1)
    {
        p = Play.AfterTutorial(out dir, level);
        // The game object is reached through EnterManager once the tutorial save is running.
        return EnterManager.main;
    }

    /// <summary>The sprite names drawn in NAME's tree.</summary>
    static string[] Sprites(Player p, string name) => p.Show(name).Where(l => l.Contains(": sprite ")).Select(l => l[(l.LastIndexOf(' ') + 1)..]).ToArray();

    static MapChip At(Main main, int x, int y, int z) => main.mapChips[main.GetMci(x, y, z)];

    static void EditMode(Player p, Main main)
    {
        // Opening storage and closing it again is the way into edit mode 6.
        Click(p, "StorageBtnListener");
        Click(p, "StorageCloseBtnListener");
        Assert.Equal(6, main.currentMode);
    }

    static void DeleteAt(Player p, Main main, int x, int y, int z)
    {
        // Turns delete on, taps the cell, waits until the cell is empty, then turns delete off
        // again, so later taps do not delete.
        Click(p, "EditDeleteBtnListener", 0);
        Play.Tap(p, main, x, y, z);
        Play.Until(p, () => At(main, x, y, z) == null, 2);
        Click(p, "EditDeleteBtnListener", 0);
    }

    static void ResetMap(Player p)
    {
        Click(p, "ConfigBtnListener", 30);
        Click(p, "configInitMapBtn1", 30);
        // Confirms the reset in the message box; the wait ends once the second config button is
        // released.
        Click(p, "messageBtn2", 0);
        Play.Until(p, () => !ConfigWindow.isBtn2Pushed, 10);
    }

    [Fact]
    public void DeletedToriiRedrawsTheHudPowerAndItsStoragePlate()
    {
        var main = AfterTutorial(out var p, out _);
        // The power panel's digits begin as 7 and 5; after the torii goes to storage the first
        // digit drops to 2.
        Assert.Equal(new[] { "numS7", "numS5" }, Sprites(p, "powerPanel"));
        EditMode(p, main);
        DeleteAt(p, main, 16, 20, 1);
        Click(p, "EditCloseBtnListener");

        Assert.Equal(new[] { "numS2", "numS5" }, Sprites(p, "powerPanel"));
        Click(p, "StorageBtnListener2");
        Play.Until(p, () => main.currentMode == 7 && !StorageBtnListener2.isWorking, 5);
        p.Call("StorageManager.SelectTab", "3");
        // Skips to the torii's plate in storage tab 3; the sprite after it is its count digit, 1.
        Assert.Equal(new[] { "3_13_0_0_0_0_0", "numS1" }, Sprites(p, "storageView3").SkipWhile(s => s != "3_13_0_0_0_0_0").Take(2));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void MapResetBringsTheGroundBackAndStoresOtherTerrain()
    {
        var main = AfterTutorial(out var p, out string dir);
        var ground = StorageInfoManager.Get(1, 1);
        var step = StorageInfoManager.Get(2, 1);
        // One step is added so there is a step in storage to place.
        step.Add(1, true);
        int grounds = ground.count, steps = step.count;
        EditMode(p, main);
        // Type 2, number 1 is the step; it is placed on (10,20,1) from storage.
        Play.Run(p, StorageManager.OnClickChipPlate(2, 1, 0, 0));
        Play.Tap(p, main, 10, 20, 1, 10);
        Assert.Equal(2, At(main, 10, 20, 1).mo.type);
        // Lowering the layer is needed before the ground at z 0 can be tapped and deleted.
        Click(p, "DownBtnListener", 2);
        DeleteAt(p, main, 10, 10, 0);
        Click(p, "EditCloseBtnListener");
        // The deleted ground tile went to storage and the placed step came out of it.
        Assert.Equal((grounds + 1, steps - 1), (ground.count, step.count));

        ResetMap(p);

        // The reset fills the ground back in with 1_1_0, moves the step back to storage and leaves
        // the shrine. Storage counts return to their values from before the edits.
        Assert.Same(MapObjects.mapObjects["1_1_0"], At(main, 10, 10, 0).mo);
        Assert.Null(At(main, 10, 20, 1));
        Assert.NotNull(At(main, 15, 9, 1));    // the shrine stays
        Assert.Equal((grounds, steps), (ground.count, step.count));
        // The cell the step stood on is part of the shrine route again.
        Assert.NotEqual(RouteManager.NONE, RouteManager.GetDirection(RouteManager.TYPE_SHRINE, 10, 20, 1));    // where the step stood
        Assert.Equal(new[] { "numS2", "numS5" }, Sprites(p, "powerPanel"));    // the torii went to storage
        Assert.Empty(p.Errors);
        p.Quit();

        // A restart shows the reset ground and the storage counts were saved.
        main = Play.Start(dir, out p);
        Assert.Same(MapObjects.mapObjects["1_1_0"], At(main, 10, 10, 0).mo);
        Assert.Equal((grounds, steps), (StorageInfoManager.Get(1, 1).count, StorageInfoManager.Get(2, 1).count));
    }

    [Fact]
    public void WaterSourcePickedWithNoneHeldIsPutAndRunsWater()
    {
        var main = AfterTutorial(out var p, out _, 25);
        // Clears any water, so the water checked later can only come from this source.
        WaterManager.Clear();
        var source = StorageInfoManager.Get(6, 2);
        // None are held, yet the plate can still be picked. Placing one leaves the count at 0
        // instead of making it negative.
        Assert.Equal(0, source.count);
        EditMode(p, main);
        Play.Run(p, StorageManager.OnClickChipPlate(6, 2, 0, 0));    // runs -x
        Play.Tap(p, main, 4, 3, 1, 10);
        Assert.Same(MapObjects.mapObjects["6_2_0"], At(main, 4, 3, 1).mo);
        Assert.Equal(0, source.count);
        Click(p, "EditCloseBtnListener");

        Click(p, "WaterBtnListener");
        // The source at (4,3,1) runs toward -x, so water appears at (3,3,1).
        Assert.True(WaterManager.isWater(3, 3, 1));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void StaffShrineAndMirrorArePutOnlyWhereTheyFit()
    {
        var main = AfterTutorial(out var p, out _, 285);    // the first mirror unlocked
        var priest = CharacterManager.GetChara(1);
        var home = priest.gamePos;
        // Rect 16 + 20*32 is the marker on the torii's cell (16,20).
        var red = MapRect.rects[16 + 20 * 32].GetComponent<SpriteRenderer>();
        Click(p, "StaffBtnListener");
        // The priest's place button puts the game into edit mode 6 with the priest to place.
        Click(p, "staffListBtn2Prefab(Clone)");    // the priest's place button
        Assert.Equal(6, main.currentMode);
        Play.Tap(p, main, 16, 20, 1, 10);    // the torii's cell
        Assert.Equal("rectRed", red.sprite.name);
        // A refused place leaves the priest where he stood; the accepted tap moves him, and
        // GameToMap turns his game position back into map cell (10,20,1).
        Assert.Equal(home, priest.gamePos);
        Play.Tap(p, main, 10, 20, 1, 10);
        Assert.Equal(new Vector3(10, 20, 1), Main.GameToMap(CharacterManager.GetChara(1).gamePos));

        Play.Run(p, StorageManager.OnClickChipPlate(6, 5, 0, 0));    // the shrine (4x4), at 14,8,1
        // At x 13 to 16 and y 17 to 20 the 4x4 shrine would cover the torii at (16,20), so the put
        // is refused and the shrine slot stays at x 14.
        Play.Tap(p, main, 13, 17, 1, 10);    // over the torii
        Assert.Equal("rectRed", red.sprite.name);
        Assert.Equal(14f, MapManager.xs[MapManager.shrineIndex]);
        // Moving one cell to x 15 overlaps the shrine's own old cells, which is allowed.
        Play.Tap(p, main, 15, 8, 1, 10);     // one cell on, over its own cells
        Assert.Equal(15f, MapManager.xs[MapManager.shrineIndex]);

        Play.Run(p, StorageManager.OnClickChipPlate(6, 7, 0, 0));    // a mirror
        Play.Tap(p, main, 16, 20, 1, 10);
        // The mirror is refused on the torii's cell: its slot stays empty and the torii (number
        // 13) remains.
        Assert.Equal(MapManager.OBJ_TYPE_NONE, MapManager.objTypes[MapManager.INDEX_MIRROR_START]);
        Assert.Equal(13, At(main, 16, 20, 1).mo.number);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void MovedObjectMayOverlapOnlyItsOwnCells()
    {
        var main = AfterTutorial(out var p, out _, 285);
        void Move(int x, int z, string layer, int toX, int toZ)    // on row y 24
        {
            // Leaves edit mode and waits for mode 0, taps the object on row 24 and presses Move.
            // It presses a layer button if one is given, then taps the target.
            Click(p, "EditCloseBtnListener", 0);
            Play.Until(p, () => main.currentMode == 0, 5);
            Play.Tap(p, main, x, 24, z, 10);
            Click(p, "MoveBtnListener");
            if (layer != null) Click(p, layer);
            Play.Tap(p, main, toX, 24, toZ, 10);
        }
        EditMode(p, main);
        // Places water sources at x 8 and 7 and a mirror at x 10, all on row 24 at z 1.
        foreach (int x in new[] { 8, 7 })    // two water sources
        {
            Play.Run(p, StorageManager.OnClickChipPlate(6, 2, 0, 0));
            Play.Tap(p, main, x, 24, 1, 10);
        }
        Play.Run(p, StorageManager.OnClickChipPlate(6, 7, 0, 0));    // a mirror (1x1x4)
        Play.Tap(p, main, 10, 24, 1, 10);

        // Moving the source at 8 onto the other source is refused: the marker at (7,24) turns red
        // and the source stays at 8.
        Move(8, 1, null, 7, 1);    // onto the other source
        Assert.Equal("rectRed", MapRect.rects[7 + 24 * 32].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Same(MapObjects.mapObjects["6_2_0"], At(main, 8, 24, 1).mo);
        // The 1x1x4 mirror moves up from z 1 to z 2, which overlaps only its own old cells, so the
        // move is allowed.
        Move(10, 1, "UpBtnListener", 10, 2);    // one layer up, over its own cells
        Assert.Equal((10f, 2f), (MapManager.xs[MapManager.INDEX_MIRROR_START], MapManager.zs[MapManager.INDEX_MIRROR_START]));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PinchZoomsTheCameraAsTheTapsMapIt()
    {
        var main = AfterTutorial(out var p, out _);
        Touch T(int id, TouchPhase phase, float x) => new Touch { fingerId = id, phase = phase, position = new Vector2(x, 960) };
        // Two fingers start 200 px apart at y 960 and move to 400 px apart, doubling their spread.
        Input.SetTouches(T(0, TouchPhase.Began, 440), T(1, TouchPhase.Began, 640));
        p.Frames(1);
        Input.SetTouches(T(0, TouchPhase.Moved, 340), T(1, TouchPhase.Moved, 740));
        p.Frames(1);
        Input.SetTouches(T(0, TouchPhase.Ended, 340), T(1, TouchPhase.Ended, 740));
        p.Frames(2);

        Assert.Equal(125f, main.pixelsPerUnit);
        // The orthographic size is half the screen height divided by the pixels per unit.
        Assert.Equal(Screen.height / 2f / 125f, main.mainCamera.orthographicSize);
        // After the zoom the tap must still find the torii at (16,20,1), so screen-to-map mapping
        // follows the new scale.
        Play.Tap(p, main, 16, 20, 1, 10);
        Assert.Equal(13, main.tapObjectInfo.mc.mo.number);    // the torii, where it is drawn
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void RepairOfAMapOverTheGradeLimitSavesItsOwnCamera()
    {
        string dir = Play.NewDir();
        var main = Play.Start(dir, out var p);
        // Any building of grade 2 that fills one cell will do.
        var mo = MapObjects.mapObjects.Values.First(m => m.isBuilding() && m.mog.grade == 2 && m.wx == 1 && m.wy == 1);
        // Puts MAX_R_NUM + 1 buildings, one over the limit, in rows of ten from (2,2,1); for
        // example i = 12 goes to (4,3,1).
        for (int i = 0; i <= PutCount.MAX_R_NUM; i++)
        {
            int pbi = PutBuildingManager.GetUseableIndex();
            main.PutMapObject(mo, 2 + i % 10, 2 + i / 10, 1, 0, pbi);
            var pb = PutBuildingManager.putBuildings[pbi];
            (pb.mapNumber, pb.level, pb.maxLevel, pb.mci) = (1, 1, 5, main.GetMci(2 + i % 10, 2 + i / 10, 1));
            // The checksum is computed after the fields are set, so each record matches its own
            // contents.
            pb.checksum = PutBuilding.CreateCheckSum(pb);
        }
        main.mainCamera.transform.position = new Vector3(1.5f, -2.5f, -10f);
        p.Quit();    // saves the map with its camera

        Play.Start(dir, out p);
        // The second start finds the map over the grade limit and logs an error containing
        // MAX_NUM.
        Assert.Contains(p.Errors, e => e.Contains("MAX_NUM"));
        p.Call("Terminate.ExceptionQuitApplication");

        var data = File.ReadAllBytes(Path.Combine(dir, "map_1.bytes"));
        // Bytes 9 to 12 and 13 to 16 of the map file hold the camera x and y as floats. They must
        // still be the position saved before the quit.
        Assert.Equal((1.5f, -2.5f), (BitConverter.ToSingle(data, 9), BitConverter.ToSingle(data, 13)));
    }
}
